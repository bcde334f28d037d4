/*
 * Parses shop cards from server objects and XML and writes them back to XML. ParseCardFromSFS
 * builds the bare card, using defaults for missing fields. ParseFromSFS adds the price and drops
 * cards whose type did not parse.
 */
using System;
using System.Xml.Linq;
using Sfs2X.Entities.Data;

namespace ObjectPersistence
{
    public class MarketCard
    {
        public ShardCardData card { get; set; }
        public Currency.Type currencyType { get; set; }
        public int cost { get; set; }

        public static ShardCardData ParseCardFromSFS(ISFSObject sfsObject)
        {
            string rarity = sfsObject.GetUtfString("rarity");
            ShardCardData card = new ShardCardData();
            card.type = ShardData.ParseType(sfsObject.GetUtfString("shardType"), ShardData.ShardType.None);
            // A missing or empty rarity means Common; a missing id becomes -1.
            card.rarity = string.IsNullOrEmpty(rarity) ? ShardData.RarityType.Common : ShardData.ParseRarity(rarity);
            card.id = sfsObject.ContainsKey("id") ? sfsObject.GetInt("id") : -1;
            card.shards = sfsObject.GetInt("shards");
            return card;
        }

        public static MarketCard ParseFromSFS(ISFSObject sfsObject)
        {
            if (sfsObject == null)
                return null;
            MarketCard mCard = new MarketCard();
            mCard.card = ParseCardFromSFS(sfsObject);
            mCard.currencyType = (Currency.Type)Enum.Parse(typeof(Currency.Type), sfsObject.GetUtfString("currencyType"));
            mCard.cost = sfsObject.GetInt("cost");
            // Returning null for a None type lets callers skip unknown card types. The currency
            // parse above still runs first and can throw.
            return mCard.card.type == ShardData.ShardType.None ? null : mCard;
        }

        public static MarketCard ParseFromXml(XElement elem)
        {
            MarketCard mCard = new MarketCard();
            mCard.card = ShardCardData.ParseFromXml(elem);
            mCard.currencyType = (Currency.Type)Enum.Parse(typeof(Currency.Type), elem.Attribute("currencyType").Value);
            mCard.cost = int.Parse(elem.Attribute("cost").Value);
            return mCard;
        }

        public XElement ToXml()
        {
            // Starts from the card's own XML, renames it, and adds currencyType and cost, the two
            // attributes ParseFromXml reads beyond the card data.
            XElement elem = card.ToXml();
            elem.Name = "MarketCard";
            elem.SetAttributeValue("currencyType", currencyType.ToString());
            elem.SetAttributeValue("cost", cost.ToString());
            return elem;
        }

        public override string ToString()
        {
            return string.Format("[MarketCard: card={0}, currencyType={1}, cost={2}]", card, currencyType, cost);
        }
    }
}
