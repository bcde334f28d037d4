/*
 * Contract that Equipment implements: read-only stats, pricing, display data and rarity, plus
 * Update to refresh an item from an XML element.
 */
using System.Xml.Linq;
using UnityEngine;

namespace ObjectPersistence {
	public interface IEquipment {
		int Id { get; }
		string Name { get; }
		string Description { get; }
		int Power { get; }
		int Contact { get; }
		int Cost { get; }
		Currency.Type CostType { get; }
		bool IsOnSale { get; }
		bool AssetBundle { get; }
		bool PromoOnly { get; }
		string Year { get; }
		string OverrideTexture { get; }
		Color[] MaskColors { get; }
		ShardData.RarityType Rarity { get; }
		EquipmentStore.eEquipmentType Type { get; }
		void Update(XElement element);
	}
}
