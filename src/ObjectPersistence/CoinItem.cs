/*
 * Describes a coin pack offered for in-app purchase and reads the list of packs from XML, with
 * items as CoinItem elements inside Coins under an InAppPurchases root. Only ProductID, SortOrder,
 * CoinAmount and Multiplier are read from the XML. Name and Description are XmlIgnore here, unlike
 * in bundles, so they stay null until filled at runtime.
 */
using System.Xml.Serialization;

namespace ObjectPersistence
{

	#region IAP Screen
	[System.Serializable]
	public class CoinItem : IIapItem
	{
		public string ProductID { set; get; }
		
		public int SortOrder { set; get;}
		
		public int CoinAmount { set; get; }
		public float Multiplier { set; get; }
		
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
	public class CoinItemStore
	{
		// Generic List Serialization
	    [XmlArray("Coins")]
    	[XmlArrayItem("CoinItem")]
    	public System.Collections.Generic.List<CoinItem> CoinItems = new System.Collections.Generic.List<CoinItem>();

		/// <summary>
		/// Deserialize throws on text that is not well-formed or whose root is not InAppPurchases,
		/// and a new serializer is built on every call.
		/// </summary>
		public static CoinItemStore LoadFromXml(string xmlStr)
		{
		    System.IO.StringReader reader = new System.IO.StringReader(xmlStr);
			XmlSerializer serialize = new XmlSerializer(typeof(CoinItemStore));
			CoinItemStore store = (CoinItemStore)serialize.Deserialize(reader);
		    return store;
		}
	}
	#endregion
}
