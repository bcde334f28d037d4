/*
 * A card reveal for a currency reward: SetCurrencyData keeps the type and amount, fills the card
 * and titles it, e.g. "1,500 COINS"; UpdateStats redraws the card from the kept values.
 */
using UnityEngine;

public class CurrencyCardReveal : CardReveal, ICardReveal
{
	[Header("Currency Objects")]
	[SerializeField]
	private CurrencyCard currencyCard;

	private Currency.Type currencyType;
	private int amount;

	public void SetCurrencyData(Currency.Type type, int amount)
	{
		currencyType = type;
		this.amount = amount;
		currencyCard.SetCurrencyData(type, amount);
		SetTitle(string.Format("{0} {1}", amount.ToString("n0"), type == Currency.Type.Coins ? "COINS" : "SELTALOR"));
	}

	public void UpdateStats(bool animate)
	{
		currencyCard.SetCurrencyData(currencyType, amount);
	}
}
