/*
 * Refresh shows the active user's Coins, or SeltaLor for any other currency type, with group
 * separators in the current culture.
 */
using UnityEngine;

public class YourCurrencyButton : MonoBehaviour
{
    [SerializeField] private Currency.Type currencyType;
    [SerializeField] private UILabel amountLabel;

    public void Refresh()
    {
        int amount = currencyType == Currency.Type.Coins ? DatabaseManager.ActiveUser.Coins : DatabaseManager.ActiveUser.SeltaLor;
        amountLabel.text = amount.ToString("N0");
    }
}
