/*
 * Reads an ad reward: a Currency.Type named exactly by the currency attribute, and an integer
 * amount. Both attributes are required.
 */
using System;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class TunableAdReward
	{
		public readonly Currency.Type CurrencyType;
		public readonly int Amount;

		public TunableAdReward( XElement element )
		{
			CurrencyType = (Currency.Type)Enum.Parse( typeof( Currency.Type ), element.Attribute( "currency" ).Value );
			Amount = Convert.ToInt32( element.Attribute( "amount" ).Value );
		}
	}
}
