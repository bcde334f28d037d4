/*
 * Describes a stadium offered for in-app purchase and reads the list from XML, with items as
 * Stadium elements inside Stadiums under an InAppPurchases root. ProductID, SortOrder, Name,
 * Description and StadiumID are read from the XML, while price, country and availability are
 * XmlIgnore and keep their defaults until set at runtime.
 */
using System.Xml.Serialization;

namespace ObjectPersistence
{
	#region IAP Screen

	[System.Serializable]
	public class StadiumItem : IIapItem
	{
		public string ProductID { set; get; }
		
		public int SortOrder { set; get;}
		
		// these will be filled in from the appstore.
		public string Name { set; get; }
		public string Description { set; get; }
		[XmlIgnore]
		public float RealDollarCost { set; get; }
		[XmlIgnore]
		public string DisplayPrice { set; get; }
		[XmlIgnore]
		public string CountryCode { set; get; }
		
		public int StadiumID { set; get; }
		[XmlIgnore]
		public bool IsAvailable { set; get; }
	}
	
	[XmlRoot("InAppPurchases")]
	[System.Serializable]
	public class StadiumItemStore
	{
		// Generic List Serialization
	    [XmlArray("Stadiums")]
    	[XmlArrayItem("Stadium")]
    	public System.Collections.Generic.List<StadiumItem> StadiumItems = new System.Collections.Generic.List<StadiumItem>();
		
		/// <summary>
		/// Returns a new store on each call. Deserialize throws on text that is not well-formed or
		/// has another root, and a missing Stadiums element leaves the list empty.
		/// </summary>
		public static StadiumItemStore LoadFromXml(string xmlStr)
		{
		    System.IO.StringReader reader = new System.IO.StringReader(xmlStr);
			XmlSerializer serialize = new XmlSerializer(typeof(StadiumItemStore));
			StadiumItemStore store = (StadiumItemStore)serialize.Deserialize(reader);
			
			for(int i = 0; i < store.StadiumItems.Count; i ++)
			{
			}
		    return store;
		}
	}
	#endregion
}
