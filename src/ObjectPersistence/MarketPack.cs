/*
 * Builds market pack descriptions from an ISFSObject or an XML element, and works out whether each
 * pack is active from its start and end dates, checked against TimeUtil.Now() at parse time. Sales
 * are kept as a list. The Sale property picks one active sale from it, and PurchasePrice and
 * IsOnSale use that to choose between the sale price and the base cost.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace ObjectPersistence
{
    /// <summary>
    /// Encapsulation to a pack that can be bought in the market. Contains all relevant information to display / edit a pack.
    /// </summary>
    public class MarketPack
    {
        public PackData.PackType packType { get; set; }
        public Currency.Type currencyType { get; set; }
        public int cost { get; set; }
        public string name { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Computed on each read. It goes negative once EndDate has passed. When no end date was
        /// given, EndDate is DateTime.MaxValue, so the span is very large.
        /// </summary>
        public TimeSpan LTOTimeRemaining { get { return EndDate.Subtract(TimeUtil.Now()); } }
        public bool IsActive { get; set; }
        public bool IsLTO { get; set; }
        public string Description { get; set; }
        public List<SaleData> Sales { get; set; }

        /// <summary>
        /// Scans Sales in list order and returns the first sale whose IsActive is true. For
        /// example, with [inactive, A active, B active] it returns A. Returns null when the list is
        /// null, empty or has no active sale.
        /// </summary>
        public SaleData Sale
        {
            get
            {
                if (Sales == null || Sales.Count == 0)
                    return null;

                foreach (SaleData sale in Sales)
                {
                    if (sale.IsActive)
                        return sale;
                }

                return null;
            }
        }

        private string startDateString;
        private string endDateString;

        public MarketPack()
        {

        }


        public int PurchasePrice()
        {
            // Sale is re-evaluated on each access. With no active sale this falls back to the base
            // cost.
            if (Sale != null && Sale.IsActive)
                return Sale.SalePrice;
            else
                return cost;
        }

        public bool IsOnSale()
        {
            return (Sale != null && Sale.IsActive);
        }

        public void AddSale(SaleData sale)
        {
            // The list is created on first use, and the same sale can be added more than once.
            if (Sales == null)
                Sales = new List<SaleData>();

            Sales.Add(sale);


        }

        public static MarketPack ParseFromSFS(ISFSObject sfsObject)
        {
            if (sfsObject == null)
                return null;
            MarketPack mPack = new MarketPack();
            mPack.packType = PackData.ParsePackLevel(sfsObject.GetUtfString("packType"));
            mPack.currencyType = (Currency.Type)Enum.Parse(typeof(Currency.Type), sfsObject.GetUtfString("currencyType"));
            mPack.cost = sfsObject.GetInt("cost");
            mPack.name = sfsObject.GetUtfString("name");

            // A null or empty name falls back to the enum name of packType.
            if (String.IsNullOrEmpty(mPack.name))
            {
                mPack.name = mPack.packType.ToString();
            }

            mPack.startDateString = sfsObject.GetUtfString("StartDate");
            mPack.endDateString = sfsObject.GetUtfString("EndDate");

            // Missing dates widen the window. No start means DateTime.MinValue and no end means
            // DateTime.MaxValue, so a pack with neither date is active. The start is inclusive and
            // the end exclusive in the check below.
            mPack.StartDate = (String.IsNullOrEmpty(mPack.startDateString)) ? DateTime.MinValue : Convert.ToDateTime(mPack.startDateString);
            mPack.EndDate = (String.IsNullOrEmpty(mPack.endDateString)) ? DateTime.MaxValue : Convert.ToDateTime(mPack.endDateString);

            // Based on the StartDate and EndDate, evaluate if the pack IsActive
            mPack.IsActive = (DateTime.Compare(mPack.StartDate, TimeUtil.Now()) <= 0 && DateTime.Compare(mPack.EndDate, TimeUtil.Now()) > 0);

            mPack.Description = sfsObject.GetUtfString("description");

            return mPack;
        }

        public static MarketPack ParseFromXml(XElement elem)
        {
            MarketPack mPack = new MarketPack();
            mPack.packType = PackData.ParsePackLevel(elem.Attribute("packType").Value);
            mPack.currencyType = (Currency.Type)Enum.Parse(typeof(Currency.Type), elem.Attribute("currencyType").Value);
            mPack.cost = Int32.Parse(elem.Attribute("cost").Value);
            // Only a missing name attribute falls back to packType; a present but empty name stays
            // empty.
            mPack.name = (elem.Attribute("name") == null) ? mPack.packType.ToString() : elem.Attribute("name").Value;

            // Absent attributes become empty strings, so the emptiness checks below map them to
            // DateTime.MinValue and DateTime.MaxValue.
            mPack.startDateString = (elem.Attribute("StartDate") == null) ? string.Empty : elem.Attribute("StartDate").Value;
            mPack.endDateString = (elem.Attribute("EndDate") == null) ? string.Empty : elem.Attribute("EndDate").Value;

            mPack.StartDate = (String.IsNullOrEmpty(mPack.startDateString)) ? DateTime.MinValue : Convert.ToDateTime(mPack.startDateString);
            mPack.EndDate = (String.IsNullOrEmpty(mPack.endDateString)) ? DateTime.MaxValue : Convert.ToDateTime(mPack.endDateString);

            // Based on the StartDate and EndDate, evaluate if the pack IsActive
            mPack.IsActive = (DateTime.Compare(mPack.StartDate, TimeUtil.Now()) <= 0 && DateTime.Compare(mPack.EndDate, TimeUtil.Now()) > 0);

            mPack.Description = (elem.Attribute("description") == null) ? string.Empty : elem.Attribute("description").Value;

            // Parse the sale data
            mPack.Sales = new List<SaleData>();
            // SaleData children are added in document order, which decides which active sale Sale
            // returns.
            foreach (XElement sale in elem.Elements("SaleData"))
            {
                mPack.Sales.Add(SaleData.ParseFromXml(sale));
            }

            // This only logs the active sale; it changes no state.
            if (mPack.Sale != null && mPack.Sale.IsActive)
            {
                Debug.Log(string.Format("****{0} on sale --> {1}", mPack.name, mPack.Sale.ToString()));
            }

            return mPack;
        }

        public override string ToString()
        {
            return string.Format("[MarketPack: packType={0}, currencyType={1}, cost={2}, name={3}, StartDate={4}, EndDate={5}, IsActive={6}]"
                , packType, currencyType, cost, name, StartDate, EndDate, IsActive);
        }
    }
}
