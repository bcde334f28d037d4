using System;
using System.Xml.Linq;

namespace ObjectPersistence
{
	/// <summary>
	/// Whether the offer wall shows. &lt;OfferWall enabled="0"/&gt;
	/// </summary>
	public class TunableOfferWallSettings
	{
		public readonly bool Enabled;

		public TunableOfferWallSettings( XElement element )
		{
			Enabled = Convert.ToInt32( element.Attribute( "enabled" ).Value ) == 1;
		}
	}
}
