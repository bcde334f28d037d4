/*
 * Describes a timed sale: a price plus a start and end time, checked against TimeUtil.Now() to
 * decide whether the sale is running. Instances are read from an XML element or from a
 * SmartFoxServer object, and whole lists are read from a parent XML element. The static parsers
 * fill a new instance and return null when any step throws, and ParseSaleList drops those nulls.
 * ToXml writes the same three attributes back out.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;

namespace ObjectPersistence
{
	public class SaleData
	{
		public SaleData()
		{
		}
#region Public Properties
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		/// <summary>
		/// The sale is active when StartDate &lt;= now &lt; EndDate. A sale parsed with neither
		/// date stays active at every time, since it spans MinValue to MaxValue.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return DateTime.Compare(StartDate, TimeUtil.Now()) <= 0 && DateTime.Compare(EndDate, TimeUtil.Now()) > 0;
			}
		}

		/// <summary>
		/// This goes negative once EndDate has passed, because nothing clamps it at zero.
		/// </summary>
		public TimeSpan TimeRemaining
		{
			get
			{
				return EndDate.Subtract (TimeUtil.Now ());
			}
		}
		public int SalePrice { get; set; }
#endregion
		
#region Parsing
		/// <summary>
		/// Any exception from a malformed date or price is logged with the whole element, and null
		/// is returned instead of a partial sale.
		/// </summary>
		public static SaleData ParseFromXml (XElement elem)
		{
			SaleData newSale = new SaleData ();
			try
			{
				string startDateString = elem.Attribute ("StartDate") == null ? string.Empty : elem.Attribute ("StartDate").Value;
				string endDateString = elem.Attribute ("EndDate") == null ? string.Empty : elem.Attribute ("EndDate").Value;
				
				// A missing or empty StartDate becomes MinValue and a missing EndDate becomes
				// MaxValue, so the sale has no start or end bound. A missing SalePrice becomes 0.
				newSale.StartDate = string.IsNullOrEmpty(startDateString) ? DateTime.MinValue : Convert.ToDateTime (startDateString);
				newSale.EndDate = string.IsNullOrEmpty (endDateString) ? DateTime.MaxValue : Convert.ToDateTime (endDateString);
				newSale.SalePrice = (elem.Attribute ("SalePrice") == null) ? 0 : int.Parse (elem.Attribute ("SalePrice").Value);
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.LogError (string.Format ("Invalid XML: {0}", elem.ToString()));
				return null;
			}

			return newSale;
		}

		/// <summary>
		/// This applies the same empty-date defaults as ParseFromXml. A failure is logged with the
		/// object's dump and returns null.
		/// </summary>
		public static SaleData ParseFromSFSObject (Sfs2X.Entities.Data.ISFSObject sfsObject)
		{
			// Null Check
			if (sfsObject == null)
				return null;
			
			SaleData newSale = new SaleData();
			try
			{
				string startDateString = sfsObject.GetUtfString ("StartDate");
				string endDateString = sfsObject.GetUtfString ("EndDate");

				newSale.StartDate = string.IsNullOrEmpty(startDateString) ? DateTime.MinValue : Convert.ToDateTime (startDateString);
				newSale.EndDate = string.IsNullOrEmpty (endDateString) ? DateTime.MaxValue : Convert.ToDateTime (endDateString);
				newSale.SalePrice = sfsObject.GetInt("SalePrice");
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.LogError (string.Format ("Error parsing sfs object: {0}", sfsObject.GetDump()));
				return null;
			}
			
			return newSale;
		}

		/// <summary>
		/// A null root gives an empty list. Child elements that fail to parse are left out, so the
		/// result can be shorter than the number of SaleData children.
		/// </summary>
		public static List<SaleData> ParseSaleList (XElement rootElem)
		{
			List<SaleData> sales = new List<SaleData> ();
			if (rootElem != null) {
				foreach (XElement data in rootElem.Elements("SaleData")) {
					var saleData = SaleData.ParseFromXml (data);
					if (saleData != null) {
						sales.Add (saleData);
					}
				}
			}
			return sales;
		}

		public XElement ToXml()
		{
			// Both dates are written in the "s" sortable format, with the attribute names that
			// ParseFromXml reads back.
			return new XElement("SaleData", new XAttribute("StartDate", StartDate.ToString("s")), new XAttribute("EndDate", EndDate.ToString("s")), new XAttribute("SalePrice", SalePrice));
		}
#endregion

		public override string ToString()
		{
			return string.Format ("[SaleData: StartDate={0}, EndDate={1}, IsActive={2}, SalePrice={3}]", 
				StartDate, EndDate, IsActive, SalePrice);
		}
	}
}
