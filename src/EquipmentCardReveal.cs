/*
 * Reveal view for an equipment card. It stores the equipment, fills the main card and every
 * stacked copy in revealGroupStack, and sets the title, rarity, level and stats. UpdateStats
 * repeats this through the update path with the stored equipment, so it relies on SetEquipmentData
 * having been called first.
 */
using UnityEngine;

using ObjectPersistence;

public class EquipmentCardReveal : UpgradeableCardReveal, ICardReveal
{
	[Header("Equipment Objects")]
	[SerializeField]
	private EquipmentCard equipmentCard;

	private IEquipment currentEquipment;

	public void SetEquipmentData(IEquipment equipment, bool isUpdate = false, bool shouldAnimate = false)
	{
		currentEquipment = equipment;
		ShardData.ShardType shardType = ShardManager.EquipmentToShardTypeConversion(equipment.Type);
		ShardData shardData = ShardManager.Instance.GetShardByTypeAndId(shardType, equipment.Id);
		equipmentCard.SetEquipmentData(equipment);
		if (revealGroupStack != null)
		{
			for (int i = 0; i < revealGroupStack.Length; ++i)
			{
				revealGroupStack[i].GetComponent<EquipmentCard>().SetEquipmentData(equipment);
			}
		}

		// The title is the equipment name, a space, then the type's enum name.
		SetTitle(string.Format("{0} {1}", equipment.Name, equipment.Type));
		SetRarity(equipment.Rarity);
		if (!isUpdate)
		{
			SetLevelInfo(shardData, shardType, equipment.Rarity, isUpdate);
		}
		else
		{
			// On the update path the first value is the shard's Level, and the second is the held
			// shard count plus the incoming card's shards. For example, 3 held and 2 incoming give
			// 5. With no shard data they are 0 and the incoming count.
			int oldLevel = shardData == null ? 0 : shardData.Level;
			int newLevel = shardData == null ? incomingCardData.shards : shardData.Shards + incomingCardData.shards;
			SetLevelInfo(oldLevel, newLevel, equipment.Id, shardType, equipment.Rarity, shouldAnimate);
		}

		SetPower(ShardManager.Instance.GetEquipmentPower(equipment));
		SetContact(ShardManager.Instance.GetEquipmentContact(equipment));
	}

	public void UpdateStats(bool animate)
	{
		SetEquipmentData(currentEquipment, true, animate);
	}
}
