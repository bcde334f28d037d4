/*
 * Base class for card reveal screens. It holds the incoming shard card data set by the caller and
 * sets the title and rarity for subclasses. On skip, it hides every object in the reveal stack.
 */
using UnityEngine;

using ObjectPersistence;

public class CardReveal : MonoBehaviour
{
	[Header("Card Info")]
	[SerializeField]
	protected UILabel titleLabel;
	[SerializeField]
	protected RarityBanner rarityBanner;
	[SerializeField]
	protected GameObject[] revealGroupStack;

	protected ShardCardData incomingCardData;

	public void SetIncomingCardData(ShardCardData cardData)
	{
		incomingCardData = cardData;
	}

	protected void SetTitle(string title)
	{
		titleLabel.text = title;
	}

	protected void SetRarity(ShardData.RarityType rarity)
	{
		rarityBanner.SetRarity(rarity);
	}

	public virtual void SetSkipped()
	{
		// The reveal stack may be left null; skipping then hides nothing.
		if (revealGroupStack != null)
		{
			foreach (GameObject card in revealGroupStack)
			{
				NGUITools.SetActive(card, false);
			}
		}
	}
}
