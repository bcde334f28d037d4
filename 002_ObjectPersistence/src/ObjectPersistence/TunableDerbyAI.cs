using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ObjectPersistence
{
	/// <summary>
	/// How many home runs the derby's computer players hit per round. &lt;DerbyAI&gt;&lt;Round min="3" max="8"/&gt;&lt;/DerbyAI&gt;
	/// </summary>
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
