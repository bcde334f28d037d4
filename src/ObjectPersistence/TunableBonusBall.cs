/*
 * Reads a bonus ball's BallBase.eBallType by name and its reward as an invariant-culture float, so
 * "1.5" reads the same on every locale.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class TunableBonusBall
	{
		public readonly BallBase.eBallType BallType;
		public readonly float RewardAmount;

		public TunableBonusBall( XElement element )
		{
			BallType = (BallBase.eBallType)Enum.Parse( typeof( BallBase.eBallType ), element.Attribute( "type" ).Value );
			RewardAmount = float.Parse( element.Attribute( "reward" ).Value, CultureInfo.InvariantCulture );
		}
	}
}
