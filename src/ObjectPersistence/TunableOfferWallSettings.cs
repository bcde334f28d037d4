/*
 * The offer wall is enabled only when the enabled attribute parses as the integer 1.
 */
using System;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class TunableOfferWallSettings
	{
		public readonly bool Enabled;

		public TunableOfferWallSettings( XElement element )
		{
			Enabled = Convert.ToInt32( element.Attribute( "enabled" ).Value ) == 1;
		}
	}
}
