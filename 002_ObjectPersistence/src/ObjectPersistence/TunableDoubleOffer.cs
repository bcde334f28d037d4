using System;
using System.Xml.Linq;

namespace ObjectPersistence
{
	/// <summary>
	/// The chance, in percent, that a results screen offers to double its rewards. &lt;DoubleOffer offerRate="30"/&gt;
	/// </summary>
	public class TunableDoubleOffer
	{
		public readonly int OfferRate;

		public TunableDoubleOffer( XElement element )
		{
			OfferRate = Convert.ToInt32( element.Attribute( "offerRate" ).Value );
		}
	}
}
