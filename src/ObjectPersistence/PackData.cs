/*
 * Holds one pack definition: its level, its card slots and its guaranteed blocks, parsed from XML.
 * The derived members read that data for display and pay-out checks. GuaranteedCount and
 * FullPackOdds aggregate the card slots, and CoinRange reads the first Coins slot. ParseFromXml
 * must run first, since the lists are only created there.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using UnityEngine;
using ObjectPersistence;

namespace ObjectPersistence
{
	public class PackData
	{
		public const string DEFAULT_ICON = "pack-generic";

		public PackData ()
		{
		}

		#region Public properties
		public PackType level { get; set; }
		public string name { get; set; }
		public int totalNumber { get; set; }
		public int unlockTime { get; set; }
		public int earlyUnlockCost { get; set; }
		public List<PackCardData> cardData { get; set; }
		public List<GuaranteedCardBlock> guaranteedBlocks { get; set; }
		public string packIcon { get; set; }
		#endregion

		#region Derived properties
		/// <summary>
		/// Custom packs show their own name. Drip shows "Standard Pack", and any other level shows,
		/// for example, "Gold Pack".
		/// </summary>
		public string PackName 
		{ 
			get 
			{ 
				if(level == PackType.Custom)
					return name;

				return string.Format("{0} Pack", (level == PackType.Drip)? "Standard" : level.ToString());
			} 
		}
		public string SerializedName
		{
			get{ return (level == PackType.Custom)? name : level.ToString(); }
		}
		#endregion

		#region Public
		/// <summary>
		/// Clears the per-slot count tally on every card slot.
		/// </summary>
		public void ResetCardCounts()
		{
			foreach(var card in cardData)
			{
				card.count = 0;
			}
		}
		
		/// <summary>
		/// Adds min × guaranteed for each slot of this rarity with guaranteed above 0, plus each
		/// block's share. For example, a slot with min 1 and guaranteed 2, plus a block with count
		/// 3 and min 1, gives 5.
		/// </summary>
		public int GuaranteedCount(ShardData.RarityType rarity)
		{
			IEnumerable<PackCardData> guaranteedCards = cardData.Where(card => card.guaranteed > 0 && card.rarity == rarity);
			int minCount = 0;
			
			foreach(PackCardData guarCard in guaranteedCards)
			{
				if(guarCard.guaranteed > 0)
				{
					minCount += guarCard.min * guarCard.guaranteed;
				}
			}
			
			foreach(GuaranteedCardBlock block in guaranteedBlocks)
			{
				minCount += block.GuaranteedRarityCount(rarity);
			}
			
			return minCount;
		}
		
		/// <summary>
		/// Merges slots with the same rarity and type and turns their summed odds into percentages.
		/// For example, Common Player 6 and 2 with Rare Player 2 give 80% and 20%. Slots with zero
		/// odds are skipped; if every slot has zero odds, the list is empty and no division runs.
		/// </summary>
		public List<PackOdds> FullPackOdds()
		{
			List<PackOdds> packOdds = new List<PackOdds>();
			float totalOdds = 0;
			foreach(var card in cardData)
			{
				if(card.odds == 0)
					continue;
				
				var odds = packOdds.FirstOrDefault(o => o.rarityType == card.rarity && o.shardType == card.type);
				if(odds != null)
					odds.odds += card.odds;
				else
					packOdds.Add(new PackOdds{rarityType = card.rarity, shardType = card.type, odds = card.odds});

				totalOdds += card.odds;
			}

			foreach(PackOdds odds in packOdds)
			{
				odds.odds = odds.odds / totalOdds * 100.0f;
			}

			return packOdds;
		}

		/// <summary>
		/// Formats with group separators from the current culture, for example "1,000-2,500". It
		/// returns "0" when the pack has no Coins slot.
		/// </summary>
		public string CoinRange()
		{
			var coinData = CoinData ();
			if (coinData == null)
				return "0";
			
			return string.Format ("{0}-{1}", coinData.rangeMin.ToString("N0"), coinData.rangeMax.ToString("N0"));
		}
		
		PackCardData CoinData ()
		{
			return cardData.FirstOrDefault (card => card.type == ShardData.ShardType.Coins);
		}
		#endregion

		#region Parsing
		public static PackData ParseFromXml(XElement elem)
		{
			PackData newPack = new PackData();
			// level and totalNumber are required; a missing attribute throws here.
			newPack.level = ParsePackLevel(elem.Attribute("level").Value);
			newPack.name = (elem.Attribute("name") == null)? newPack.level.ToString() : elem.Attribute("name").Value;
			newPack.totalNumber = int.Parse(elem.Attribute("totalNumber").Value);
			newPack.unlockTime = (elem.Attribute("unlockTime") == null)? 0 : int.Parse(elem.Attribute("unlockTime").Value);
			newPack.earlyUnlockCost = (elem.Attribute("earlyUnlockCost") == null)? 0 : int.Parse(elem.Attribute("earlyUnlockCost").Value);
			newPack.packIcon = (elem.Attribute("icon") == null)? DEFAULT_ICON : elem.Attribute("icon").Value;
			newPack.cardData = new List<PackCardData>();
			foreach(XElement cardElem in elem.Elements("Card"))
			{
				newPack.cardData.Add(PackCardData.ParseFromXml(cardElem));
			}
			newPack.guaranteedBlocks = new List<GuaranteedCardBlock> ();
			foreach (XElement guaranteedElem in elem.Elements("Guaranteed"))
			{
				newPack.guaranteedBlocks.Add(GuaranteedCardBlock.ParseFromXml(guaranteedElem));
			}
			return newPack;
		}
		
		/// <summary>
		/// Enum.Parse is case-sensitive. Unknown text logs an error and yields None instead of
		/// throwing.
		/// </summary>
		public static PackType ParsePackLevel(string levelString)
		{
			try
			{
				return (PackType)System.Enum.Parse(typeof(PackType), levelString);
			}
			catch(System.Exception ex)
			{
				Debug.LogError("Cannot parse level: " + levelString);
				return PackType.None;
			}
		}
		#endregion
		
		#region Printing
		public override string ToString ()
		{
			var str = new StringBuilder();
			foreach(var card in cardData)
			{
				str.Append(string.Format("\n --> {0}", card.ToString()));
			}
			return string.Format ("[PackData: {0}, totalNumber={1}, unlockTime={2}, earlyUnlockCost={3}, cardData={4}]",
    			PackName, totalNumber, unlockTime, earlyUnlockCost, str.ToString());
		}
		#endregion
		
		public enum PackType 
		{
			None,
			Drip,
			Rookie,
			Veteran,
			Bronze,
			Silver,
			Gold,
			Platinum,
			Diamond,
			Legendary,
			Champion,
			Custom,
			Ember
		}
	}
}
