/*
 * Card reveal for a boost: it fills the shared boost card without an owned count, uses the boost
 * name as the title and shows how many units are incoming.
 */
using UnityEngine;

using ObjectPersistence;

public class BoostCardReveal : CardReveal, ICardReveal
{
	[Header("Boost Objects")]
	[SerializeField]
	private BoostCard boostCard;
	[SerializeField]
	private UILabel amountLabel;

	private IConsumable currentBoost;

	public void SetConsumableData(IConsumable boost, bool passive)
	{
		currentBoost = boost;
		boostCard.SetConsumableData(boost, passive, false);
		SetTitle(boost.Name);
		amountLabel.text = string.Format("x{0}", incomingCardData == null ? 1 : incomingCardData.shards);
	}

	public void UpdateStats(bool animate)
	{
		int owned = DatabaseManager.ActiveUser.NumConsumablesOwned(currentBoost.Id);
		// Needs SetIncomingCardData and SetConsumableData first; for example, 3 owned plus 2
		// incoming shows "x2 (5 OWNED)".
		amountLabel.text = string.Format("x{0} ({1} OWNED)", incomingCardData.shards, owned + incomingCardData.shards);
	}
}
