/*
 * Describes a purchasable bundle of cards and pack names with a price, built either from a server
 * ISFSObject or from an XML element. Both parsers fill every list, so only a directly constructed
 * bundle can have null lists. The price charged is the sale price of the first active sale,
 * otherwise the plain cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Sfs2X.Entities.Data;

namespace ObjectPersistence
{
    public class MarketBundle
    {
        public int id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public Currency.Type currencyType { get; set; }
        public int cost { get; set; }
        public List<ShardCardData> cards { get; set; }
        public List<string> packs { get; set; }
        public List<SaleData> Sales { get; set; }

        public SaleData Sale
        {
            // Returns null when Sales is null; null entries in the list are skipped.
            get { return Sales == null ? null : Sales.FirstOrDefault(sale => sale != null && sale.IsActive); }
        }

        public int PurchasePrice()
        {
            return IsOnSale() ? Sale.SalePrice : cost;
        }

        public bool IsOnSale()
        {
            return Sale != null;
        }

        public static MarketBundle ParseFromSFS(ISFSObject sfsObject)
        {
            // A null input yields null rather than an empty bundle.
            if (sfsObject == null)
                return null;
            MarketBundle bundle = new MarketBundle();
            bundle.id = sfsObject.GetInt("id");
            bundle.name = sfsObject.GetUtfString("name");
            bundle.description = sfsObject.GetUtfString("description") ?? string.Empty;
            // Enum.Parse throws when currencyType is missing or not a Currency.Type name, so the
            // whole parse fails.
            bundle.currencyType = (Currency.Type)Enum.Parse(typeof(Currency.Type), sfsObject.GetUtfString("currencyType"));
            bundle.cost = sfsObject.GetInt("cost");
            bundle.cards = new List<ShardCardData>();
            ISFSArray cardArray = sfsObject.GetSFSArray("cards");
            // A missing cards array leaves an empty list; packs get the same treatment below.
            if (cardArray != null)
            {
                foreach (ISFSObject cardObj in cardArray)
                    bundle.cards.Add(MarketCard.ParseCardFromSFS(cardObj));
            }
            string[] packNames = sfsObject.GetUtfStringArray("packs");
            bundle.packs = packNames == null ? new List<string>() : packNames.ToList();
            // Always a one-element list holding whatever ParseFromSFSObject returns for the
            // saleData entry.
            bundle.Sales = new List<SaleData> { SaleData.ParseFromSFSObject(sfsObject.GetSFSObject("saleData")) };
            return bundle;
        }

        public static MarketBundle ParseFromXml(XElement elem)
        {
            MarketBundle bundle = new MarketBundle();
            // The id, name, currencyType and cost attributes are required and throw when absent or
            // malformed; description defaults to empty.
            bundle.id = int.Parse(elem.Attribute("id").Value);
            bundle.name = elem.Attribute("name").Value;
            bundle.description = elem.Attribute("description") == null ? string.Empty : elem.Attribute("description").Value;
            bundle.currencyType = (Currency.Type)Enum.Parse(typeof(Currency.Type), elem.Attribute("currencyType").Value);
            bundle.cost = int.Parse(elem.Attribute("cost").Value);
            // Cards, packs and sales come from child elements, and each list is empty when there
            // are no such children.
            bundle.cards = elem.Elements("CardData").Select(ShardCardData.ParseFromXml).ToList();
            bundle.packs = elem.Elements("Pack").Select(pack => pack.Attribute("name").Value).ToList();
            bundle.Sales = elem.Elements("SaleData").Select(SaleData.ParseFromXml).ToList();
            return bundle;
        }
    }
}
