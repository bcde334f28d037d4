/*
 * Describes an MLBuck pack for in-app purchase and reads the list from XML, where items sit as
 * MLBuckItem elements inside a SeltaLor element under the InAppPurchases root. ProductID,
 * SortOrder, MLBuckAmount and Multiplier are read from the XML, and every store-supplied field is
 * XmlIgnore. RealMLBuckAmount combines the two numeric fields into the amount actually granted.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace ObjectPersistence
{
	#region IAP Screen
	[System.Serializable]
	public class MLBuckItem : IIapItem
	{
		public string ProductID { set; get; }
		
		public int SortOrder { set; get;}
		
		public int MLBuckAmount { set; get; }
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

		/// <summary>
		/// Scales the base amount and rounds to the nearest int, so 100 with Multiplier 1.25 gives
		/// 125. Mathf.RoundToInt sends halves to the even integer, so 10 with Multiplier 1.25 gives
		/// 12, not 13. A Multiplier missing from the XML stays 0 and gives 0.
		/// </summary>
		public int RealMLBuckAmount()
		{
			return Mathf.RoundToInt( MLBuckAmount * Multiplier );
		}

	}
	
	[XmlRoot("InAppPurchases")]
	[System.Serializable]
	public class MLBuckItemStore
	{
		// Generic List Serialization
	    [XmlArray("SeltaLor")]
    	[XmlArrayItem("MLBuckItem")]
    	public System.Collections.Generic.List<MLBuckItem> MLBuckItems = new System.Collections.Generic.List<MLBuckItem>();
		
		public static MLBuckItemStore LoadFromXml(string xmlStr)
		{
		    System.IO.StringReader reader = new System.IO.StringReader(xmlStr);
			XmlSerializer serialize = new XmlSerializer(typeof(MLBuckItemStore));
			MLBuckItemStore store = (MLBuckItemStore)serialize.Deserialize(reader);
		    return store;
		}
	}
	#endregion
}
