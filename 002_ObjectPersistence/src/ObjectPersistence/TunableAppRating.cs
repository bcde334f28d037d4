using System;
using System.Xml.Linq;

namespace ObjectPersistence
{
	/// <summary>
	/// When to ask for a rating: after a number of launches, and again after some days. &lt;AppRating launches="5" daysBetween="7"/&gt;
	/// </summary>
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
