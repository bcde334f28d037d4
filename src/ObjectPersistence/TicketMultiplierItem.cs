/*
 * Describes a ticket multiplier offered for in-app purchase and reads the list from XML, with
 * items as TicketMultiplierItem elements inside TicketMultiplier under an InAppPurchases root.
 * Only ProductID and SortOrder are read from the XML. Name, Description, price, country and
 * availability are all XmlIgnore and stay at their defaults until set at runtime.
 */
using System.Xml.Serialization;

namespace ObjectPersistence
{
	#region IAP Screen
	[System.Serializable]
	public class TicketMultiplierItem : IIapItem
	{
		public string ProductID { set; get; }
		
		public int SortOrder { set; get;}
		
		// these will be filled in from the appstore.
		[XmlIgnore]
		public string Name { set; get; }
		[XmlIgnore]
		public string Description { set; get; }
		[XmlIgnore]
		public float RealDollarCost { set; get; }
		[XmlIgnore]
		public string DisplayPrice { set; get; }
		[XmlIgnore]
		public string CountryCode { set; get; }
		[XmlIgnore]
		public bool IsAvailable { set; get; }
	}
	
	[XmlRoot("InAppPurchases")]
	[System.Serializable]
	public class TicketMultiplierItemStore
	{
		// Generic List Serialization
	    [XmlArray("TicketMultiplier")]
    	[XmlArrayItem("TicketMultiplierItem")]
    	public System.Collections.Generic.List<TicketMultiplierItem> TicketMultiplierItems = new System.Collections.Generic.List<TicketMultiplierItem>();
		
		/// <summary>
		/// Deserialize throws on text that is not well-formed or whose root is not InAppPurchases,
		/// and a missing TicketMultiplier element leaves the list empty.
		/// </summary>
		public static TicketMultiplierItemStore LoadFromXml(string xmlStr)
		{
		    System.IO.StringReader reader = new System.IO.StringReader(xmlStr);
			XmlSerializer serialize = new XmlSerializer(typeof(TicketMultiplierItemStore));
			TicketMultiplierItemStore store = (TicketMultiplierItemStore)serialize.Deserialize(reader);
		    return store;
		}
	}

	#endregion
}
