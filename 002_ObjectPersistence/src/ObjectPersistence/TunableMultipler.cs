using System;
using System.Globalization;
using System.Xml.Linq;

namespace ObjectPersistence
{
	/// <summary>
	/// Coins a stat earns: Multiplier coins per Per of the stat. &lt;Multiplier stat="Score" per="100" multiplier="1"/&gt;
	/// </summary>
	public class TunableMultipler
	{
		public readonly StatsTracker.eStatType StatType;
		public readonly float Per;
		public readonly float Multiplier;

		public TunableMultipler( XElement element )
		{
			StatType = (StatsTracker.eStatType)Enum.Parse( typeof( StatsTracker.eStatType ), element.Attribute( "stat" ).Value );
			Per = float.Parse( element.Attribute( "per" ).Value, CultureInfo.InvariantCulture );
			Multiplier = float.Parse( element.Attribute( "multiplier" ).Value, CultureInfo.InvariantCulture );
		}

		public XElement Serialize()
		{
			return new XElement( "Multiplier",
				new XAttribute( "stat", StatType.ToString() ),
				new XAttribute( "per", Per.ToString( CultureInfo.InvariantCulture ) ),
				new XAttribute( "multiplier", Multiplier.ToString( CultureInfo.InvariantCulture ) ) );
		}
	}
}
