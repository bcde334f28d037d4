/*
 * Builds one read-only promotional interstitial, either from an XML config element or from a
 * server-sent ISFSObject, then answers display questions about it. Both constructors fill the same
 * readonly fields and use -1 for an absent numeric target, so the Url-based properties,
 * DisplayTitle and IsActive work the same way whichever source was used. IsActive and
 * TimeRemaining read TimeUtil.Now() on each call, so the same instance can give different answers
 * over time.
 */
using System.Xml.Linq;
using System;
using System.Globalization;
using Sfs2X.Entities.Data;

namespace ObjectPersistence {
	public class TunableInterstitial
	{
		public enum DisplayPlatforms
		{
			All,
			iOS,
			Android
		}

		public enum DisplayFrequency
		{
			Once,
			Daily,
			Boot
		}

		public static class PlatformType
		{
			public const DisplayPlatforms Any = InterstitialTargetPlatformType.Any;
		}

        public readonly int Id;
		public readonly bool Active;
		public readonly DateTime DisplayStartDate;
		public readonly DateTime DisplayEndDate;
		public readonly DisplayPlatforms Platforms;
		public readonly DisplayFrequency Frequency;
		public readonly string ImageName;  
		public readonly string PipImageName; 
		public readonly string Url; 

        public readonly int StadiumId;
        public readonly int BundleId;
        public readonly string CardPack;
		public readonly int PlayerId;
		public readonly int PlayerYear;
		public readonly string Title;
        public readonly string ImageUrl;

        public TunableInterstitial(XElement element)
		{
            // Id, Active, Url, DisplayPlatforms, DisplayFrequency and ImageName are read without
            // null checks, so an element missing any of them throws; Active is true only for the
            // integer 1.
            Id = Convert.ToInt32(element.Attribute("Id").Value);
            Active = Convert.ToInt32(element.Attribute("Active").Value) == 1;
            // Dates parse with en-US rules, so month comes before day. A missing date takes the
            // TimeUtil.Now() value at construction, so with a missing end date IsActive turns
            // false once Now passes that moment.
            DisplayStartDate = element.Attribute("DisplayStartDate") == null ? TimeUtil.Now() : Convert.ToDateTime(element.Attribute("DisplayStartDate").Value, new CultureInfo("en-US"));
            DisplayEndDate = element.Attribute("DisplayEndDate") == null ? TimeUtil.Now() : Convert.ToDateTime(element.Attribute("DisplayEndDate").Value, new CultureInfo("en-US"));
            Url = element.Attribute("Url").Value;

            // Matching is exact and case-sensitive, and any other string leaves Platforms at its
            // default value, All.
            string displayPlatforms = element.Attribute("DisplayPlatforms").Value;
            if (displayPlatforms.Equals("All"))
            {
                Platforms = DisplayPlatforms.All;
            }
            else if (displayPlatforms.Equals("iOS"))
            {
                Platforms = DisplayPlatforms.iOS;
            }
            else if (displayPlatforms.Equals("Android"))
            {
                Platforms = DisplayPlatforms.Android;
            }

            // An unknown frequency likewise leaves Frequency at its default value, Once.
            string displayFrequency = element.Attribute("DisplayFrequency").Value;
            if (displayFrequency.Equals("Once"))
            {
                Frequency = DisplayFrequency.Once;
            }
            else if (displayFrequency.Equals("Daily"))
            {
                Frequency = DisplayFrequency.Daily;
            }
            else if (displayFrequency.Equals("Boot"))
            {
                Frequency = DisplayFrequency.Boot;
            }

            ImageName = element.Attribute("ImageName").Value;
            // The picture-in-picture name is built by adding a suffix, so ImageName "promo" gives
            // "promo_pip".
            PipImageName = ImageName + "_pip";
            Url = element.Attribute("Url").Value;

            /* Launch product purchaes */
            StadiumId = element.Attribute("StadiumId") == null ? -1 : Convert.ToInt32(element.Attribute("StadiumId").Value);
            // Absent purchase targets become -1 and an absent CardPack becomes an empty string.
            // ImageUrl is not set on this path, so IsServerImage is false for XML-built instances.
            BundleId = element.Attribute("BundleId") == null ? -1 : Convert.ToInt32(element.Attribute("BundleId").Value);
            CardPack = element.Attribute("CardPack") == null ? string.Empty : element.Attribute("CardPack").Value;
            PlayerId = element.Attribute("PlayerId") == null ? -1 : Convert.ToInt32(element.Attribute("PlayerId").Value);
            PlayerYear = element.Attribute("PlayerYear") == null ? -1 : Convert.ToInt32(element.Attribute("PlayerYear").Value);
			if(element.Attribute("Title") != null) {
				Title = element.Attribute("Title").Value;
			}
        }

        public TunableInterstitial(ISFSObject sfsObject)
        {
            Id = sfsObject.GetInt("id");
            Url = sfsObject.GetUtfString("command_url");
            ImageUrl = sfsObject.GetUtfString("image_url");
            // The server sends a full image URL, and it also serves as ImageName.
            ImageName = ImageUrl;

            string frequency = sfsObject.GetUtfString("frequency");
            if (frequency.Equals("Once"))
            {
                Frequency = DisplayFrequency.Once;
            }
            else if (frequency.Equals("Daily"))
            {
                Frequency = DisplayFrequency.Daily;
            }
            else if (frequency.Equals("Boot"))
            {
                Frequency = DisplayFrequency.Boot;
            }

            ISFSObject optionsObj = sfsObject.GetSFSObject("options");
            BundleId = optionsObj.GetInt("bundle_id");
            StadiumId = optionsObj.GetInt("stadium_id");
            PlayerId = optionsObj.GetInt("player_id");
            PlayerYear = optionsObj.GetInt("player_year");
            CardPack = optionsObj.GetUtfString("card_pack");

            // Zeros from the options object are mapped to -1, so server-built instances use the
            // same absent marker as missing XML attributes.
            if (BundleId == 0) BundleId = -1;
            if (StadiumId == 0) StadiumId = -1;
            if (PlayerId == 0) PlayerId = -1;
            if (PlayerYear == 0) PlayerYear = -1;

            string startDate = sfsObject.GetUtfString("StartDate");
            string endDate = sfsObject.GetUtfString("EndDate");
            // Missing or empty dates give an open window from MinValue to MaxValue, whereas the
            // XML path falls back to the current time.
            DisplayStartDate = String.IsNullOrEmpty(startDate) ? DateTime.MinValue : Convert.ToDateTime(startDate, new CultureInfo("en-US"));
            DisplayEndDate = String.IsNullOrEmpty(endDate) ? DateTime.MaxValue : Convert.ToDateTime(endDate, new CultureInfo("en-US"));

            // Server payloads carry no active flag and no platform, so these instances are marked
            // Active and given Platforms All.
            Active = true;
            Platforms = DisplayPlatforms.All;
        }

        public bool IsBundle{
            // Bundle and stadium offers are recognised only by fixed scheme prefixes on Url,
            // checked with culture-sensitive StartsWith.
            get { return Url.StartsWith("mlbhrd://iapbundle"); }
        }

		public bool IsStadium{
            get { return Url.StartsWith("mlbhrd://stadiumselect"); }
		}

        public bool IsServerImage{
            get { return !string.IsNullOrEmpty(ImageUrl); }
        }

		public string DisplayTitle{
			get { 
				string displayTitle = Title;
				// A non-empty Title always wins. Otherwise the label comes from the Url type, and
				// OFFER is the fallback.
				if(String.IsNullOrEmpty(displayTitle)) {
					displayTitle = "OFFER";
					if(IsBundle) {
						displayTitle = "BUNDLE OFFER";
					} else if(IsStadium) {
						displayTitle = "BALLPARK OFFER";
					}
				}
				return displayTitle; 
			}
		}

		public bool IsActive()
		{
            // The start is inclusive and the end exclusive, so an instance whose end date equals
            // Now is already inactive.
            return Active && DisplayStartDate <= TimeUtil.Now() && DisplayEndDate > TimeUtil.Now();
		}

        public TimeSpan TimeRemaining()
        {
            // Becomes negative once the end date has passed. For a server instance with no end
            // date it is MaxValue minus Now, a very large span.
            return DisplayEndDate - TimeUtil.Now();
        }

    }
}
