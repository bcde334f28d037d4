/*
 * Renders one row of the odds table: SetOddsData writes the shard type, rarity and percentage into
 * the labels, and SetIndex dims alternate rows.
 */
using UnityEngine;

public class PackOddsRowItem : MonoBehaviour
{
	[SerializeField]
	private UILabel typeLabel;

	[SerializeField]
	private UILabel rarityLabel;

	[SerializeField]
	private UILabel oddsLabel;

	[SerializeField]
	private UISprite backgroundSprite;

	public void SetOddsData(ObjectPersistence.PackOdds oddData)
	{
		typeLabel.text = oddData.shardType.ToString();
		// Coins and SeltaLor rows leave the rarity blank.
		if (oddData.shardType == ObjectPersistence.ShardData.ShardType.Coins || oddData.shardType == ObjectPersistence.ShardData.ShardType.SeltaLor)
		{
			rarityLabel.text = string.Empty;
		}
		else
		{
			rarityLabel.text = oddData.rarityType.ToString();
		}
		// "N" gives two decimals, so 12.5 shows as "12.50%".
		oddsLabel.text = string.Format("{0}%", oddData.odds.ToString("N"));
	}

	public void SetIndex(int index)
	{
		// Odd indices halve the current alpha, so 1.0 becomes 0.5; even indices keep it.
		backgroundSprite.alpha = (((index % 2) == 0) ? backgroundSprite.alpha : (backgroundSprite.alpha / 2f));
	}
}
