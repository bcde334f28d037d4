/*
 * Shows a pack's boost entry by looking up the consumable by id and showing its amount.
 */
using UnityEngine;

using ObjectPersistence;
using ShardType = ObjectPersistence.ShardData.ShardType;

public class PackSummaryCardBoost : PackSummaryCard
{
	[SerializeField]
	private BoostCard boostCard;

	public override void SetShardData(ShardCardData cardData)
	{
		var consumable = DatabaseManager.ConsumableDb.GetConsumable(cardData.id);
		// The second argument is true only for consumables of the Passive type.
		boostCard.SetConsumableData(consumable, consumable.Type == ConsumableStore.eType.Passive, false);

		ShowAmountTab(true);
		SetAmount(cardData.shards);
	}
}
