/*
 * Reads a consumable slot's cost, an integer amount and a Currency.Type name. Serialize writes
 * both back under the same attribute names, so its output can be read again.
 */
using System;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class TunableConsumableSlotCost
	{
		public readonly int Amount;
		public readonly Currency.Type CostType;

		public TunableConsumableSlotCost( XElement element )
		{
			Amount = Convert.ToInt32( element.Attribute( "amount" ).Value );
			CostType = (Currency.Type)Enum.Parse( typeof( Currency.Type ), element.Attribute( "costType" ).Value );
		}

		public XElement Serialize()
		{
			return new XElement( "ConsumableSlotCost", new XAttribute( "amount", Amount ), new XAttribute( "costType", CostType.ToString() ) );
		}
	}
}
