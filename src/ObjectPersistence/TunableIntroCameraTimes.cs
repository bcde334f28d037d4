/*
 * Reads each Shot child's seconds as an invariant-culture float, in document order, and writes
 * them back the same way, so values survive a round trip on any locale.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class TunableIntroCameraTimes
	{
		public readonly List<float> Shots;

		public TunableIntroCameraTimes( XElement element )
		{
			Shots = element.Elements( "Shot" ).Select( shot => float.Parse( shot.Attribute( "seconds" ).Value, CultureInfo.InvariantCulture ) ).ToList();
		}

		public XElement Serialize()
		{
			return new XElement( "IntroCameraTimes", Shots.Select( seconds => new XElement( "Shot", new XAttribute( "seconds", seconds.ToString( CultureInfo.InvariantCulture ) ) ) ) );
		}
	}
}
