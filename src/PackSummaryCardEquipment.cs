/*
 * Shows an equipment entry with its amount.
 */
using UnityEngine;

using ObjectPersistence;
using ShardType = ObjectPersistence.ShardData.ShardType;

public class PackSummaryCardEquipment : PackSummaryCard
{
	[SerializeField]
	private EquipmentCard equipmentCard;

	public override void SetShardData(ShardCardData cardData)
	{
		ShowAmountTab(true);
		SetAmount(cardData.shards);
		// The lookup uses the id together with the equipment type converted from the shard type.
		IEquipment equipment = DatabaseManager.EquipmentDb.GetEquipmentByType(cardData.id, ShardManager.ShardToEquipmentTypeConversion(cardData.type));
		equipmentCard.SetEquipmentData(equipment);
	}
}
