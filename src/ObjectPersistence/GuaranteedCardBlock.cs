/*
 * Holds a group of candidate cards from which a pack draws count picks. SelectCard draws one
 * option by weight or uniformly, and GuaranteedRarityCount gives the smallest total of a rarity
 * that such a block adds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectPersistence
{
	public class GuaranteedCardBlock
	{
		public int count;
		public List<PackCardData> options;

		public GuaranteedCardBlock()
		{
		}

		/// <summary>
		/// Takes the lowest min among options of this rarity and multiplies it by count. For
		/// example, options with min 2 and min 3 and a count of 4 give 8. When no option matches,
		/// the result is 0.
		/// </summary>
		public int GuaranteedRarityCount(ShardData.RarityType rarity)
		{
			var minCount = 0;
			var cardOptions = options.Where (card => card.rarity == rarity).OrderBy (card => card.min);
			
			if(cardOptions.Count() > 0)
			{
				minCount += cardOptions.First().min * count;
			}
			
			return minCount;
		}

		/// <summary>
		/// Expects at least one option, because options[0] is read first. When the first option has
		/// no positive odds, every option has the same chance. Otherwise this is a weighted roll
		/// over the summed odds: odds 1 and 3 give a total of 4, and a roll of 2.5 passes 1 and
		/// stops at 4, picking the second.
		/// </summary>
		public PackCardData SelectCard()
		{
			PackCardData selectedCard = null;
			if(options [0].odds <= 0) {
				selectedCard = options [Random.Range (0, options.Count)];
			} else {
				float totalOdds = 0;
				foreach (PackCardData card in options) {
					totalOdds += card.odds;
				}

				float randomValue = Random.Range (0f, totalOdds);
				float rollingTotal = 0f;
				foreach (PackCardData card in options) {
					rollingTotal += card.odds;
					if (randomValue <= rollingTotal) {
						selectedCard = card;
						break;
					}
				}
			}

			// Falls back to the first option if the rolling loop picked nothing.
			if (selectedCard == null) {
				selectedCard = options [0];
			}
			
			return selectedCard;
		}
		
		#region Parse
		public static GuaranteedCardBlock ParseFromXml(XElement elem)
		{
			GuaranteedCardBlock guarCardData = new GuaranteedCardBlock();
			// A block without a count attribute draws one card.
			guarCardData.count = (elem.Attribute("count") == null)? 1 : int.Parse(elem.Attribute("count").Value);
			guarCardData.options = new List<PackCardData>();
			foreach (XElement cardElem in elem.Elements("Card"))
			{
				guarCardData.options.Add(PackCardData.ParseFromXml(cardElem));
			}
			return guarCardData;
		}
		#endregion
	}
}
