/*
 * Fills one shop entry from a coin or buck purchase, the offer wall, a pack, a bundle or a market
 * card, and passes its click on to listeners. Each public setter calls Show, which writes the
 * title, description and price and then hides every optional part. The setter then turns back on
 * only the parts its item needs, such as the pack image, sale block or sold overlay.
 */
using System;
using System.Globalization;
using UnityEngine;

using ObjectPersistence;

public class MarketItem : MonoBehaviour
{
    [SerializeField] private UILabel nameLabel;
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private UILabel priceLabel;
    [SerializeField] private UILabel originalPriceLabel;
    [SerializeField] private UISprite currencyIcon;
    [SerializeField] private CardPack packImage;
    [SerializeField] private SaleBlock saleBlock;
    [SerializeField] private GameObject soldOverlay;

    /// <summary>
    /// Raised by ClickItem with this entry as the argument, so one listener can serve many entries.
    /// </summary>
    public event Action<MarketItem> OnItemClick;

    public IIapItem IapItem { get; private set; }
    public MarketPack Pack { get; private set; }
    public MarketBundle Bundle { get; private set; }
    public UserMarketCard Card { get; private set; }

    public void SetCoinData(CoinItem coinItem)
    {
        // The amount is rounded up after the multiplier: 1000 coins at 1.5 gives 1500, shown as
        // "1,500 COINS".
        SetIapItem(coinItem, string.Format("{0} COINS", Mathf.CeilToInt(coinItem.CoinAmount * coinItem.Multiplier).ToString("N0", CultureInfo.InvariantCulture)));
    }

    public void SetBuckData(MLBuckItem buckItem)
    {
        SetIapItem(buckItem, string.Format("{0} SELTALOR", Mathf.CeilToInt(buckItem.MLBuckAmount * buckItem.Multiplier).ToString("N0", CultureInfo.InvariantCulture)));
    }

    public void SetOfferWall()
    {
        // No currency type is passed, so Show hides the currency icon.
        Show("FREE SELTALOR", "Complete offers to earn SeltaLor", "FREE", null);
    }

    public void SetPackData(MarketPack pack)
    {
        Pack = pack;
        Show(pack.name, pack.Description, pack.PurchasePrice().ToString("N0"), pack.currencyType);
        packImage.SetPackData(CardPackManager.Instance.GetPackConfigByType(pack.packType, pack.name));
        // Must come after Show, which hides the pack image.
        NGUITools.SetActive(packImage.gameObject, true);
        // A sale takes precedence over a limited-time tag; only one of them fills the sale block.
        if (pack.IsOnSale())
        {
            ShowSale(pack.cost, pack.Sale.TimeRemaining);
        }
        else if (pack.IsLTO)
        {
            saleBlock.ShowSaleData(pack.LTOTimeRemaining, "Limited Time Only!");
        }
    }

    public void SetBundleData(MarketBundle bundle)
    {
        Bundle = bundle;
        Show(bundle.name, bundle.description, bundle.PurchasePrice().ToString("N0"), bundle.currencyType);
        if (bundle.IsOnSale())
        {
            ShowSale(bundle.cost, bundle.Sale.TimeRemaining);
        }
    }

    public void SetMarketCardData(UserMarketCard card)
    {
        Card = card;
        Show(Market.CardName(card.marketCard.card), string.Format("x{0}", card.marketCard.card.shards), card.marketCard.cost.ToString("N0"), card.marketCard.currencyType);
        // Runs after Show has hidden the overlay, so the overlay ends up visible only for
        // purchased cards.
        NGUITools.SetActive(soldOverlay, card.purchased);
    }

    public void ClickItem()
    {
        if (OnItemClick != null)
        {
            OnItemClick(this);
        }
    }

    private void SetIapItem(IIapItem item, string name)
    {
        IapItem = item;
        // The store's display price is used first; otherwise a positive dollar cost is formatted
        // in US style, so 2.99 becomes "$2.99"; otherwise the label reads "BUY".
        string price = !string.IsNullOrEmpty(item.DisplayPrice) ? item.DisplayPrice
            : item.RealDollarCost > 0 ? string.Format(CultureInfo.GetCultureInfo("en-US"), "{0:C}", item.RealDollarCost) : "BUY";
        Show(name, item.Description, price, null);
    }

    private void Show(string title, string description, string price, Currency.Type? currencyType)
    {
        // The object name is the title with its spaces removed.
        gameObject.name = title.Replace(" ", string.Empty);
        nameLabel.text = title.ToUpper();
        descriptionLabel.text = description ?? string.Empty;
        priceLabel.text = price;
        NGUITools.SetActive(currencyIcon.gameObject, currencyType.HasValue);
        if (currencyType.HasValue)
        {
            Utilities.UpdateSprite(currencyIcon, currencyType.Value);
        }
        // Resets the optional parts so an entry reused for another item keeps no pack image, sale
        // or sold state from the last one.
        NGUITools.SetActive(originalPriceLabel.gameObject, false);
        NGUITools.SetActive(packImage.gameObject, false);
        NGUITools.SetActive(soldOverlay, false);
        saleBlock.Hide();
    }

    private void ShowSale(int originalPrice, TimeSpan timeRemaining)
    {
        // The pack or bundle's base cost is shown beside the current price.
        originalPriceLabel.text = originalPrice.ToString("N0");
        NGUITools.SetActive(originalPriceLabel.gameObject, true);
        saleBlock.ShowSaleData(timeRemaining, "ON SALE!");
    }
}
