/*
 * One row of the currency store: each Show method fills the name, amount and price labels from a
 * purchasable item and remembers that item, and the purchase button plays a click and hands the
 * item to the IAP manager.
 */
using System.Globalization;
using ObjectPersistence;
using UnityEngine;

public class CurrencyStoreItem : MonoBehaviour
{
    [SerializeField] private UILabel nameLabel;
    [SerializeField] private UILabel amountLabel;
    [SerializeField] private UILabel priceLabel;

    private IIapItem item;

    public void ShowCoinItem(CoinItem coinItem)
    {
        // The amount is rounded up after the multiplier: 100 coins at 1.25 gives 125, and 100 at
        // 1.005 gives 101; the invariant culture keeps commas as group separators.
        Show(coinItem, Mathf.CeilToInt(coinItem.CoinAmount * coinItem.Multiplier).ToString("N0", CultureInfo.InvariantCulture));
    }

    public void ShowBuckItem(MLBuckItem buckItem)
    {
        Show(buckItem, Mathf.CeilToInt(buckItem.MLBuckAmount * buckItem.Multiplier).ToString("N0", CultureInfo.InvariantCulture));
    }

    public void ShowTicketItem(TicketMultiplierItem ticketItem)
    {
        Show(ticketItem, string.Empty);
    }

    private void Show(IIapItem iapItem, string amount)
    {
        item = iapItem;
        nameLabel.text = iapItem.Name;
        amountLabel.text = amount;
        // A store-supplied display price wins; without one the dollar cost is shown as US
        // currency, e.g. 0.99 as $0.99.
        priceLabel.text = !string.IsNullOrEmpty(iapItem.DisplayPrice) ? iapItem.DisplayPrice : string.Format(CultureInfo.GetCultureInfo("en-US"), "{0:C}", iapItem.RealDollarCost);
    }

    public void OnPurchaseClicked()
    {
        AudioController.Play("UI_Click");
        DatabaseManager.IAPManager.TriggerPurchaseIAP(item);
    }
}
