/*
 * Reads the launch count and the days between app-rating prompts. Serialize writes them back as an
 * AppRating element with the same attribute names.
 */
using System;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class TunableAppRating
	{
		public readonly int Launches;
		public readonly int DaysBetween;

		public TunableAppRating( XElement element )
		{
			Launches = Convert.ToInt32( element.Attribute( "launches" ).Value );
			DaysBetween = Convert.ToInt32( element.Attribute( "daysBetween" ).Value );
		}

		public XElement Serialize()
		{
			return new XElement( "AppRating", new XAttribute( "launches", Launches ), new XAttribute( "daysBetween", DaysBetween ) );
		}
	}
}
