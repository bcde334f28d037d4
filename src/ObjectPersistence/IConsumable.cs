/*
 * Read-only contract for a consumable's stats, effect, duration and price, with Update refreshing
 * it from an XML element and an explicit type.
 */
using System.Xml.Linq;

namespace ObjectPersistence
{
	public interface IConsumable
	{
		int Id { get; }
		string Name { get; }
		string IconName { get; }
		string Description { get; }
		string[] DescShort { get; }
		int Power { get; }
		int Contact { get; }
		ConsumableStore.eEffect Effect { get; }
		bool ArcadeOnly { get; }
		int GoodForNumGames { get; }
		int Duration { get; }
		ConsumableStore.eDurationType DurationType { get; }
		int Cost { get; }
		Currency.Type CostType { get; }
		ConsumableStore.eType Type { get; }
		bool IsOnSale { get; }
		void Update(XElement element, ConsumableStore.eType type);
	}
}
