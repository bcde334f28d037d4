/*
 * Describes a season pass offered for in-app purchase. Name, Description, SeasonId and PassType
 * are serialized, while price, country and availability are XmlIgnore and are set at runtime.
 */
using System.Xml.Serialization;

namespace ObjectPersistence
{
	#region IAP Screen
	[System.Serializable]
	public class SeasonPassItem : IIapItem
	{
        public enum SeasonIAPType
        {
            Pass,
            PassPlus,
            PassUpgrade
        }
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
		public int SeasonId { set; get; }
		/// <summary>
		/// A plain string; nothing in this class parses it into SeasonIAPType.
		/// </summary>
		public string PassType { set; get; }
		[XmlIgnore]
		public bool IsAvailable { set; get; }
	}
	#endregion
}
