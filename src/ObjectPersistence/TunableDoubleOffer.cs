/*
 * Reads the integer offer rate from a required offerRate attribute.
 */
using System;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class TunableDoubleOffer
	{
		public readonly int OfferRate;

		public TunableDoubleOffer( XElement element )
		{
			OfferRate = Convert.ToInt32( element.Attribute( "offerRate" ).Value );
		}
	}
}
