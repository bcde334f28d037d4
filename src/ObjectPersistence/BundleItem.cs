/*
 * Describes a bundle offered for in-app purchase and reads the list of bundles from XML.
 * XmlSerializer expects an InAppPurchases root holding a Bundles element, with one Bundle element
 * per item. ProductID, SortOrder, Name, Description and BundleID are read from the XML, while
 * price, country code and availability are XmlIgnore and keep their defaults until set at runtime.
 */
using System.Xml.Serialization;

namespace ObjectPersistence
{
	#region IAP Screen

	[System.Serializable]
	public class BundleItem : IIapItem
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
		public int BundleID { set; get; }
		[XmlIgnore]
		public bool IsAvailable { set; get; }
	}
	
	[XmlRoot("InAppPurchases")]
	[System.Serializable]
	public class BundleItemStore
	{
		// Generic List Serialization
	    [XmlArray("Bundles")]
    	[XmlArrayItem("Bundle")]
    	public System.Collections.Generic.List<BundleItem> BundleItems = new System.Collections.Generic.List<BundleItem>();
		
		/// <summary>
		/// Returns a new store on each call. Deserialize throws if the text is not well-formed or
		/// its root is not InAppPurchases, and a missing Bundles element leaves the list that the
		/// field initializer created empty.
		/// </summary>
		public static BundleItemStore LoadFromXml(string xmlStr)
		{
		    System.IO.StringReader reader = new System.IO.StringReader(xmlStr);
			XmlSerializer serialize = new XmlSerializer(typeof(BundleItemStore));
			BundleItemStore store = (BundleItemStore)serialize.Deserialize(reader);
			
			for(int i = 0; i < store.BundleItems.Count; i ++)
			{
			}
		    return store;
		}
	}

	#endregion
}
