/*
 * Describes one card slot in a pack definition: what may drop, how often, and what limits apply.
 * ParseFromXml fills it from a Card element. PackData and GuaranteedCardBlock read the result for
 * odds, guarantees and coin ranges. count is filled in later, never parsed.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectPersistence
{
	public class PackCardData
	{
		public PackCardData ()
		{
		}

		#region Public Properties
		public ShardData.ShardType type { get; set; }
		public ShardData.RarityType rarity { get; set; }
		/// <summary>
		/// Relative weight, not a percentage; PackData.FullPackOdds and
		/// GuaranteedCardBlock.SelectCard turn it into chances.
		/// </summary>
		public float odds { get; set; }
		public bool unowned { get; set; }
		public bool mustBeOwned { get; set; }
        public int min { get; set; }
        public int max { get; set; }
		public int guaranteed { get; set; }
		public int limit { get; set; }
		public int id { get; set; }
		public List<int> options { get; set; }
		public int team { get; set; }
        public int year { get; set; }
        public string league { get; set; }
        public string division { get; set; }
        public int rangeMin { get; set; }
        public int rangeMax { get; set; }
		#endregion

        #region Dynamic properties
        /// <summary>
        /// Runtime tally that is not read from XML; PackData.ResetCardCounts sets it back to 0.
        /// </summary>
        public int count { get; set; }
        #endregion
		#region Parsing
		public static PackCardData ParseFromXml(XElement elem)
		{
			return new PackCardData()
			{
				type = (elem.Attribute("type") == null)? ShardData.ShardType.Equipment : ShardData.ParseType(elem.Attribute("type").Value, ShardData.ShardType.Player),
				rarity = (elem.Attribute("rarity") == null)? ShardData.RarityType.Common : ShardData.ParseRarity(elem.Attribute("rarity").Value),
				odds = (elem.Attribute("odds") == null)? 0f : float.Parse(elem.Attribute("odds").Value, System.Globalization.CultureInfo.InvariantCulture),
				unowned = (elem.Attribute("unowned") == null)? false : (elem.Attribute("unowned").Value == "1"),
				mustBeOwned = (elem.Attribute("mustBeOwned") != null),
				max = (elem.Attribute("max") == null)? 0 : int.Parse(elem.Attribute("max").Value),
				min = (elem.Attribute("min") == null)? 0 : int.Parse(elem.Attribute("min").Value),
				guaranteed = (elem.Attribute("guaranteed") == null)? 0 : int.Parse(elem.Attribute("guaranteed").Value),
				limit = (elem.Attribute("limit") == null)? -1 : int.Parse(elem.Attribute("limit").Value),
				rangeMin = (elem.Attribute("rangeMin") == null)? 0 : int.Parse(elem.Attribute("rangeMin").Value),
				rangeMax = (elem.Attribute("rangeMax") == null)? 0 : int.Parse(elem.Attribute("rangeMax").Value),
				id = (elem.Attribute("id") == null)? -1 : int.Parse(elem.Attribute("id").Value),
				options = (elem.Attribute("options") == null)? null : TunablePromoCode.ParseCSVStringToIntList(elem.Attribute("options").Value),
				team = (elem.Attribute("team") == null)? -1 : int.Parse(elem.Attribute("team").Value),
                year = (elem.Attribute("year") == null)? -1 : int.Parse(elem.Attribute("year").Value),
                league = (elem.Attribute("league") == null)? string.Empty : elem.Attribute("league").Value,
                division = (elem.Attribute("division") == null)? string.Empty : elem.Attribute("division").Value,
			};
		}
		#endregion

		#region Printing
		public override string ToString ()
		{
			return string.Format ("[PackCardData: type={0}, rarity={1}, id={2}, team={3}, odds={4}]", type, rarity, id, team, odds);
		}
		#endregion
	}
}
