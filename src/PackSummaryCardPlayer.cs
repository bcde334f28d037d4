/*
 * Shows a player entry on a PlayerButtonCard with the amount.
 */
using UnityEngine;

using ObjectPersistence;
using ShardType = ObjectPersistence.ShardData.ShardType;

public class PackSummaryCardPlayer : PackSummaryCard
{
	[SerializeField]
	private PlayerButtonCard playerCard;

	public override void SetShardData(ShardCardData cardData)
	{
		Player player = DatabaseManager.PlayerDb.GetPlayer(cardData.id);
		playerCard.SetPlayerData(player);

		ShowAmountTab(true);
		SetAmount(cardData.shards);
	}
}
