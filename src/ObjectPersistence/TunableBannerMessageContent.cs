/*
 * Builds a banner message from an XML element's attributes, filling in defaults for any that are
 * missing, and converts it to and from JSON with Unity's JsonUtility. IsActive checks whether the
 * current TimeUtil time falls inside the start and end window.
 */
using System;
using System.Xml.Linq;
using System.Globalization;
using UnityEngine;

namespace ObjectPersistence
{
	[Serializable]
	public class TunableBannerMessageContent
	{
		public int id;
		public string icon;
		public string header;
		public string subheader;
	    public string topColor;
	    public string bottomColor;

		public DateTime StartDate;
		public DateTime EndDate;

		/// <summary>
		/// Both bounds are strict. If both date attributes were missing, both dates equal the
		/// construction time, so the banner is never active afterwards.
		/// </summary>
		public bool IsActive { get { return StartDate < TimeUtil.Now() && EndDate > TimeUtil.Now(); } }
		
		public TunableBannerMessageContent(XElement element)
		{		
			// A missing id becomes -1. A present but non-numeric id makes Convert.ToInt32 throw.
			id = (element.Attribute ("id") == null) ? -1 : System.Convert.ToInt32 (element.Attribute ("id").Value);
			// Dates are parsed with the en-US culture, so numeric dates read month before day
			// whatever the device's culture is.
			StartDate = (element.Attribute ("start") == null) ? TimeUtil.Now() : Convert.ToDateTime(element.Attribute ("start").Value, new CultureInfo("en-US"));
			EndDate = (element.Attribute ("end") == null) ? TimeUtil.Now() : Convert.ToDateTime(element.Attribute ("end").Value, new CultureInfo("en-US"));

			icon = (element.Attribute ("icon") == null) ? string.Empty : element.Attribute ("icon").Value;
			header = (element.Attribute ("header") == null) ? string.Empty : element.Attribute ("header").Value;
			subheader = (element.Attribute ("subheader") == null) ? string.Empty : element.Attribute ("subheader").Value;
	        topColor = (element.Attribute("topColor") == null) ? string.Empty : element.Attribute("topColor").Value;
	        bottomColor = (element.Attribute("bottomColor") == null) ? string.Empty : element.Attribute("bottomColor").Value;
	    }

		public string ToJson()
		{
			return JsonUtility.ToJson(this);
		}

		public static TunableBannerMessageContent FromJson(string json)
		{
			return JsonUtility.FromJson<TunableBannerMessageContent>(json);
		}
	}
}
