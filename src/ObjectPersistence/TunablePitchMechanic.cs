/*
 * Reads a pitch mechanic for one eGameMode: the mode is named exactly by the mode attribute, and
 * the minimum and maximum speeds are invariant-culture floats.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class TunablePitchMechanic
	{
		public readonly eGameMode Mode;
		public readonly float MinSpeed;
		public readonly float MaxSpeed;

		public TunablePitchMechanic( XElement element )
		{
			Mode = (eGameMode)Enum.Parse( typeof( eGameMode ), element.Attribute( "mode" ).Value );
			MinSpeed = float.Parse( element.Attribute( "minSpeed" ).Value, CultureInfo.InvariantCulture );
			MaxSpeed = float.Parse( element.Attribute( "maxSpeed" ).Value, CultureInfo.InvariantCulture );
		}
	}
}
