/*
 * Records the contents of an opened pack as shard cards and writes them to XML and reads them
 * back. AddShardCardData merges repeat cards and keeps Coins, then SeltaLor, at the front. ToXml
 * and ParseFromXml use the same element and attribute names, so a pack can round-trip. isBonusCard
 * and itemShardStart are not written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Text;

namespace ObjectPersistence
{	
	public class ShardCardData
	{
		public ShardData.ShardType type;
		public ShardData.RarityType rarity;
		public int id;
		public int shards;
		public bool isBonusCard;

		public int itemShardStart = 0;
		
		/// <summary>
		/// Bat, Cleat, Glove and the general Equipment type all count as equipment.
		/// </summary>
		public bool IsEquipment()
		{
			return (type == ShardData.ShardType.Bat || type == ShardData.ShardType.Cleat || type == ShardData.ShardType.Glove || type == ShardData.ShardType.Equipment);
		}
		
		public override string ToString()
		{
			return string.Format("[ShardCardData]: Type={0}, Id={1}, Shards={2}, Rarity:{3}", type, id, shards, rarity);
		}
		
		public XElement ToXml()
		{
			XElement elem = new XElement("CardData");
			elem.SetAttributeValue("ShardType", type.ToString());
			elem.SetAttributeValue("RarityType", rarity.ToString());
			elem.SetAttributeValue("id", id.ToString());
			elem.SetAttributeValue("shards", shards.ToString());
			return elem;
		}
		
		/// <summary>
		/// A null element gives a card with default field values. Missing attributes give
		/// Equipment, Common, id -1 and 0 shards.
		/// </summary>
		public static ShardCardData ParseFromXml(XElement elem)
		{
			ShardCardData newCardData = new ShardCardData();
			if(elem != null)
			{
				newCardData.type = (elem.Attribute("ShardType") == null)? ShardData.ShardType.Equipment : ShardData.ParseType(elem.Attribute("ShardType").Value, ShardData.ShardType.Player);
				newCardData.rarity = (elem.Attribute("RarityType") == null)? ShardData.RarityType.Common : ShardData.ParseRarity(elem.Attribute("RarityType").Value);
				newCardData.id = (elem.Attribute("id") == null)? -1 : int.Parse(elem.Attribute("id").Value);
				newCardData.shards = (elem.Attribute("shards") == null)? 0 : int.Parse(elem.Attribute("shards").Value);
			}
			return newCardData;
		}
	}
	
	public class ShardCardPack
	{
		public string Id;
		public string packName;
		public bool upgraded;
		public List<ShardCardData> shardCards = new List<ShardCardData>();
		
		/// <summary>
		/// A card matching an existing entry on both type and id adds its shards to that entry, and
		/// then the method returns true. Otherwise the passed instance itself is appended and the
		/// method returns false. The sort then moves Coins ahead of SeltaLor and both ahead of
		/// other types. List.Sort is not stable, so the order among the other cards can change.
		/// </summary>
		public bool AddShardCardData(ShardCardData shardData)
		{
			bool sameType = false;
			foreach(ShardCardData cardData in shardCards)
			{
				if(cardData.type == shardData.type && cardData.id == shardData.id)
				{
					cardData.shards += shardData.shards;
					sameType = true;
					break;
				}
			}
			if(!sameType)
			{
				shardCards.Add(shardData);	
			}
			shardCards.Sort( (ShardCardData a,ShardCardData b) => {
	     		if (a.type == ShardData.ShardType.Coins && b.type != ShardData.ShardType.Coins) return -1;
	     		if (b.type == ShardData.ShardType.Coins && a.type != ShardData.ShardType.Coins) return 1;
	     		if (a.type == ShardData.ShardType.SeltaLor && b.type != ShardData.ShardType.SeltaLor) return -1;
				if (b.type == ShardData.ShardType.SeltaLor && a.type != ShardData.ShardType.SeltaLor) return 1;
	      		return 0;
	    	}
	   		);
			return sameType;
		}
		
		public override string ToString()
		{
			var odds = new StringBuilder ();
			foreach (ShardCardData card in shardCards)
			{
				odds.AppendFormat("\n --> {0}", card.ToString());
			}
			return string.Format ("[ShardCardPack] ({0}): {1}", shardCards.Count, odds.ToString());
		}
		
		public XElement ToXml()
		{
			XElement elem = new XElement("ShardCardPack");
			// Id must be non-null here; CreateNewPack and ParseFromXml with an element always set
			// it.
			elem.SetAttributeValue("Id", Id.ToString());
			elem.SetAttributeValue("packName", packName);
			// Written as "true" or "false" to match the exact "true" check in ParseFromXml.
			elem.SetAttributeValue("upgraded", (upgraded)? "true" : "false");
			foreach(ShardCardData data in shardCards)
			{
				elem.Add(data.ToXml());
			}
			return elem;
		}
		
		public static ShardCardPack ParseFromXml(XElement elem)
		{
			ShardCardPack newCard = new ShardCardPack();
			newCard.shardCards = new List<ShardCardData>();
			if(elem != null)
			{
				// A pack saved without an Id gets a new one at load time.
				newCard.Id = (elem.Attribute("Id") == null)? GeneratePackId() : elem.Attribute("Id").Value;
				newCard.packName = (elem.Attribute("packName") == null)? string.Empty : elem.Attribute("packName").Value;
				newCard.upgraded = (elem.Attribute("upgraded") == null)? false : elem.Attribute("upgraded").Value == "true";
				foreach(XElement cardElem in elem.Elements("CardData"))
				{
					newCard.shardCards.Add(ShardCardData.ParseFromXml(cardElem));
				}
			}
			return newCard;
		}
		
		/// <summary>
		/// Uses the current time as a UTC file-time tick count, so ids from later calls sort
		/// higher.
		/// </summary>
		static string GeneratePackId()
		{
			return TimeUtil.Now().ToFileTimeUtc().ToString();
		}
		
		public static ShardCardPack CreateNewPack(string packName)
		{
			var pack = new ShardCardPack ();
			pack.Id = GeneratePackId ();
			pack.packName = packName;
			return pack;
		}
	}
}
