/*
 * Base class for the tiles on the pack summary screen. It shows an optional amount badge, and
 * subclasses override SetShardData to fill their own card.
 */
using UnityEngine;

using ObjectPersistence;

public class PackSummaryCard : MonoBehaviour
{
	[SerializeField]
	private GameObject amountTab;
	[SerializeField]
	private UILabel amountText;

	protected void ShowAmountTab(bool active)
	{
		if (amountTab != null)
		{
			NGUITools.SetActive(amountTab, active);
		}
	}

	protected void SetAmount(int amount)
	{
		if (amountText != null)
		{
			// The "n0" format adds group separators and no decimals, so 1500 shows as "x1,500"
			// under a culture that groups digits with commas.
			amountText.text = string.Format("x{0}", amount.ToString("n0"));
		}
	}

	public virtual void SetShardData(ShardCardData cardData)
	{
	}
}
