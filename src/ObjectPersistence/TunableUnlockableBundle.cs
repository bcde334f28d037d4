/*
 * Reads an unlockable bundle from XML. The id, image and title attributes are required, and
 * reading them throws if any is missing. The type is optional and defaults to empty.
 */
using UnityEngine;
using System;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class TunableUnlockableBundle {
		public int id;							//numeric id
		public TimeSpan unlockPeriod;			//how long it takes for the unlockable to become available
		public string image;					//image name
		public string title;					//title
		public string type;

		public TunableUnlockableBundle(XElement elem) {
			id = System.Convert.ToInt32(elem.Attribute("id").Value);
			// A missing or malformed unlockPeriod both give a zero span; only the malformed case
			// logs. TimeSpan format is d.hh:mm:ss, so "1.02:00:00" means one day and two hours.
			try {
				unlockPeriod = elem.Attribute("unlockPeriod") == null ? new TimeSpan(0) : TimeSpan.Parse(elem.Attribute("unlockPeriod").Value);
			} catch (Exception) {
				Debug.LogError("Error parsing timespan");
				unlockPeriod = new TimeSpan(0);
			}

			image = elem.Attribute("image").Value;
			title = elem.Attribute("title").Value;
			type = elem.Attribute("type") == null ? string.Empty : elem.Attribute("type").Value;
		}
	}
}
