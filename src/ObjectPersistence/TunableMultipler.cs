/*
 * Reads a stat multiplier: the StatsTracker.eStatType named by stat, plus per and multiplier as
 * invariant-culture floats. Serialize writes back the enum name and invariant number text, so the
 * element reads back unchanged.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace ObjectPersistence
{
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
