/*
 * Fills one titled shop section with entries: each Show method takes one kind of stored item list,
 * creates the shared prefab under the grid once per item, passes the item to the new MarketItem
 * and records it in marketItems. It then sets the header text, hides the countdown clock and
 * schedules a grid layout. The Show methods differ only in the item setter they call, their
 * filtering and their header text. marketItems is replaced on every call, so it holds only the
 * entries from the latest Show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObjectPersistence;

public class MarketBlock : MonoBehaviour
{
    [SerializeField] private UILabel title;
    [SerializeField] private UILabel subtitle;
    [SerializeField] private CircleClock resetTimer;
    [SerializeField] private GameObject marketItemPrefab;
    [SerializeField] private UIGrid marketItemParent;
    public List<MarketItem> marketItems;

    public void ShowCoinItems(List<ObjectPersistence.CoinItem> coinItems)
    {
        marketItems = new List<MarketItem>();
        foreach (ObjectPersistence.CoinItem coinItem in coinItems)
        {
            var newMarketItem = NGUITools.AddChild(marketItemParent.gameObject, marketItemPrefab);
            var marketItem = newMarketItem.GetComponent<MarketItem>();
            marketItem.SetCoinData(coinItem);
            marketItems.Add(marketItem);
        }

        title.text = "Coin Bundles";
        subtitle.text = "More coins means better value!";
        NGUITools.SetActive(subtitle.gameObject, true);
        NGUITools.SetActive(resetTimer.gameObject, false);
        // Invoke finds the method by its name, so this string must stay equal to Reposition's
        // name. The layout runs a moment after the children are added, not during this call.
        Invoke("Reposition", 0.05f);
    }

    public void ShowBuckItems(List<ObjectPersistence.MLBuckItem> buckItems)
    {
        marketItems = new List<MarketItem>();
        // When the ad manager reports an offer wall, its entry is added before any bundle, so it
        // is the first child in the grid.
        if (AdManager.OfferWallAvailable())
        {
            var newMarketItem = NGUITools.AddChild(marketItemParent.gameObject, marketItemPrefab);
            var marketItem = newMarketItem.GetComponent<MarketItem>();
            marketItem.SetOfferWall();
            marketItems.Add(marketItem);
        }
        foreach (ObjectPersistence.MLBuckItem buckItem in buckItems)
        {
            var newMarketItem = NGUITools.AddChild(marketItemParent.gameObject, marketItemPrefab);
            var marketItem = newMarketItem.GetComponent<MarketItem>();
            marketItem.SetBuckData(buckItem);
            marketItems.Add(marketItem);
        }

        title.text = "MLBuck Bundles";
        subtitle.text = "Buy more and save!";
        NGUITools.SetActive(subtitle.gameObject, true);
        NGUITools.SetActive(resetTimer.gameObject, false);
        Invoke("Reposition", 0.05f);
    }

    public void ShowMarketPacks(List<ObjectPersistence.MarketPack> packs, string blockTitle)
    {
        marketItems = new List<MarketItem>();
        foreach (ObjectPersistence.MarketPack pack in packs)
        {
            // A pack that the CardPackManager does not recognise gets no entry, so the section can
            // show fewer items than the list holds, or none at all.
            if (!CardPackManager.Instance.PackExists(pack))
                continue;
            var newMarketItem = NGUITools.AddChild(marketItemParent.gameObject, marketItemPrefab);
            var marketItem = newMarketItem.GetComponent<MarketItem>();
            marketItem.SetPackData(pack);
            marketItems.Add(marketItem);
        }

        title.text = blockTitle;
        subtitle.text = "Purchased packs open immediately";
        NGUITools.SetActive(subtitle.gameObject, true);
        NGUITools.SetActive(resetTimer.gameObject, false);
        Invoke("Reposition", 0.05f);
    }

    public void ShowBundles(List<ObjectPersistence.MarketBundle> bundles)
    {
        marketItems = new List<MarketItem>();
        foreach (ObjectPersistence.MarketBundle bundle in bundles)
        {
            var newMarketItem = NGUITools.AddChild(marketItemParent.gameObject, marketItemPrefab);
            var marketItem = newMarketItem.GetComponent<MarketItem>();
            marketItem.SetBundleData(bundle);
            marketItems.Add(marketItem);
        }

        title.text = "Special Bundles";
        subtitle.text = string.Empty;
        NGUITools.SetActive(subtitle.gameObject, true);
        NGUITools.SetActive(resetTimer.gameObject, false);
        Invoke("Reposition", 0.05f);
    }

    public void ShowMarketCards(List<ObjectPersistence.UserMarketCard> userCards)
    {
        marketItems = new List<MarketItem>();
        // This local hides the clock field of the same name. It starts at one day, which is what
        // the subtitle shows when userCards is empty.
        TimeSpan resetTimer = TimeSpan.FromDays(1);

        foreach (ObjectPersistence.UserMarketCard card in userCards)
        {
            var newMarketItem = NGUITools.AddChild(marketItemParent.gameObject, marketItemPrefab);
            var marketItem = newMarketItem.GetComponent<MarketItem>();
            marketItem.SetMarketCardData(card);
            marketItems.Add(marketItem);
            // The value is overwritten on each pass, so the last card's time wins: cards with 3
            // and then 5 hours left give 5 hours, and in the order 5 then 3 they give 3.
            resetTimer = card.TimeRemaining;
        }

        title.text = "Daily Cards";
        subtitle.text = String.Format("Cards reset in {0}", CircleClock.FormatTime(resetTimer));
        NGUITools.SetActive(subtitle.gameObject, true);
        // The this prefix reaches the clock field past the local TimeSpan.
        NGUITools.SetActive(this.resetTimer.gameObject, false);
        Invoke("Reposition", 0.05f);
    }

    private void Reposition()
    {
        marketItemParent.Reposition();
    }
}
