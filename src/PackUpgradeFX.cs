/*
 * Shows a "+N!" label, for example "+3!" for 3 cards, by activating its object, and hides it again
 * in UpgradeComplete.
 */
using UnityEngine;

public class PackUpgradeFX : MonoBehaviour
{
	[SerializeField]
	private UILabel cardAmountText;

	public void ShowUpgrade(int numCards)
	{
		cardAmountText.text = string.Format("+{0}!", numCards);
		gameObject.SetActive(true);
	}

	public void UpgradeComplete()
	{
		gameObject.SetActive(false);
	}
}
