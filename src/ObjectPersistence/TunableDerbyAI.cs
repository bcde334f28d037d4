/*
 * Turns each Round child into a two-element array, with min at index 0 and max at index 1, in
 * document order. Serialize writes the list back in that same layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class TunableDerbyAI
	{
		public readonly List<int[]> RoundHomeRuns;

		public TunableDerbyAI( XElement element )
		{
			RoundHomeRuns = element.Elements( "Round" ).Select( round => new[] { Convert.ToInt32( round.Attribute( "min" ).Value ), Convert.ToInt32( round.Attribute( "max" ).Value ) } ).ToList();
		}

		public XElement Serialize()
		{
			return new XElement( "DerbyAI", RoundHomeRuns.Select( range => new XElement( "Round", new XAttribute( "min", range[0] ), new XAttribute( "max", range[1] ) ) ) );
		}
	}
}
