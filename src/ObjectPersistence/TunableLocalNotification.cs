/*
 * Parses one local notification definition from an XML element into readonly fields: id, active
 * flag, display time, target platform and text.
 */
using System.Xml.Linq;
using System;
using System.Globalization;

namespace ObjectPersistence {
	public class TunableLocalNotification
	{
		public enum DisplayPlatforms
		{
			All,
			iOS,
			Android
		}

        public readonly int Id;
        public readonly bool Active;
        public readonly DateTime DisplayDate;
        public readonly DisplayPlatforms Platforms;
        public readonly string Title;
        public readonly string Body;

        public TunableLocalNotification(XElement element)
		{
            // Id, Active, Title, Body and DisplayPlatforms are required attributes, and Active is
            // true only for the integer 1.
            Id = Convert.ToInt32(element.Attribute("Id").Value);
            Active = Convert.ToInt32(element.Attribute("Active").Value) == 1;
            // A missing DisplayDate becomes the local DateTime.Now at construction; a present one
            // is parsed with en-US month-before-day rules.
            DisplayDate = element.Attribute("DisplayDate") == null ? DateTime.Now : Convert.ToDateTime(element.Attribute("DisplayDate").Value, new CultureInfo("en-US"));
            Title = element.Attribute("Title").Value;
            Body = element.Attribute("Body").Value;

            // Matching is exact, and an unrecognised value leaves Platforms at All, the enum's
            // default.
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
		}
	}
}
