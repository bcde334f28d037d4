/*
 * Shows one currency amount: the icon matching the type is on and the other off, and the amount is
 * grouped by the current culture, e.g. 12500 as "12,500".
 */
using UnityEngine;

public class CurrencyCard : MonoBehaviour
{
	[SerializeField]
	private GameObject coinIcon;
	[SerializeField]
	private GameObject buckIcon;
	[SerializeField]
	private UILabel amountLabel;

	public void SetCurrencyData(Currency.Type currencyType, int amount)
	{
		NGUITools.SetActive(coinIcon, currencyType == Currency.Type.Coins);
		NGUITools.SetActive(buckIcon, currencyType == Currency.Type.SeltaLor);
		amountLabel.text = amount.ToString("n0");
	}
}
