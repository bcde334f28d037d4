/*
 * Reads a sale window from XML. At call time it decides whether the sale is running on the current
 * platform and how many minutes remain, comparing against UTC now.
 */
using UnityEngine;
using System.Xml.Linq;
using System;
using System.Globalization;

namespace ObjectPersistence {
	public class TunableSaleActive
	{
		public enum DisplayPlatforms
		{
			All,
			iOS,
			Android
		}

		public readonly bool Active;
		public readonly DisplayPlatforms Platforms;
		public readonly DateTime StartDate;
		public readonly DateTime EndDate;

		public TunableSaleActive(XElement element)
		{
			Active = Convert.ToInt32(element.Attribute("Active").Value) == 1;

			string displayPlatforms = element.Attribute("DisplayPlatforms").Value;
			if(displayPlatforms.Equals("All"))
			{
				Platforms = DisplayPlatforms.All;
			}
			else if(displayPlatforms.Equals("iOS"))
			{
				Platforms = DisplayPlatforms.iOS;
			}
			else if(displayPlatforms.Equals("Android"))
			{
				Platforms = DisplayPlatforms.Android;
			}

            // A missing date defaults to UtcNow at construction, so a missing EndDate makes the
            // sale inactive on any later check.
            StartDate = element.Attribute("StartDate") == null ? System.DateTime.UtcNow : Convert.ToDateTime(element.Attribute("StartDate").Value, new CultureInfo("en-US"));
			EndDate = element.Attribute("EndDate") == null ? System.DateTime.UtcNow : Convert.ToDateTime(element.Attribute("EndDate").Value, new CultureInfo("en-US"));
		}

		public bool IsSaleCurrentlyActive()
		{
			// A platform other than All matches only when its enum name, iOS or Android, equals
			// the CMS platform string exactly.
			bool matchesPlatform = Platforms == DisplayPlatforms.All || Platforms.ToString().Equals(ContentManagementSystem.CMS.platform);

            return Active && matchesPlatform && StartDate <= System.DateTime.UtcNow && EndDate > System.DateTime.UtcNow;
		}

		public int GetSaleMinutesRemaining()
		{
			TimeSpan timeSpan = EndDate - System.DateTime.UtcNow;
			// The cast truncates toward zero, so 90.7 minutes gives 90, and the result turns
			// negative after EndDate.
			return (int)timeSpan.TotalMinutes;
		}

	}
}
