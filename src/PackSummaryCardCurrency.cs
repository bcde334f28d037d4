/*
 * Shows a currency entry on a currency card.
 */
using UnityEngine;

using ObjectPersistence;
using ShardType = ObjectPersistence.ShardData.ShardType;

public class PackSummaryCardCurrency : PackSummaryCard
{
	[SerializeField]
	private CurrencyCard currencyCard;

	public override void SetShardData(ShardCardData cardData)
	{
		ShowAmountTab(true);
		// Coins maps to currency value 0 and every other type maps to 1. The amount goes to the
		// currency card, not to SetAmount.
		currencyCard.SetCurrencyData((Currency.Type)(cardData.type == ShardType.Coins ? 0 :1), cardData.shards);
	}
}
