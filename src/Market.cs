/*
 * Store screen. Each time it shows, it rebuilds five blocks, bundles, daily cards, packs, coin
 * items and SeltaLor items, and routes item clicks to an IAP purchase, the pack detail popup, or a
 * confirm popup for bundles and cards. The static entry points set a pending pack name or bundle
 * id before the screen is shown, and OnShow uses and clears it. Purchases with currency go through
 * TrySpend, which deducts before anything is granted; packs are dealt and saved before their
 * opening popup, and several packs open one after another through OpenNext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CYVERA.Analytics;
using ObjectPersistence;
using UnityEngine;

public class Market : ScreenBase
{
    public const string SCREEN_NAME = "Store";
    public const string PACK_OPEN_POPUP = "PackOpenPopup";
    /// <summary>
    /// Number of daily offers rolled at a time; fewer show when fewer cards qualify.
    /// </summary>
    private const int DAILY_CARD_COUNT = 3;
    private const string DAILY_CARDS_PREF = "MarketDailyCards";

    [SerializeField] private MarketBlock bundleBlock;
    [SerializeField] private MarketBlock dailyCardBlock;
    [SerializeField] private MarketBlock packBlock;
    [SerializeField] private MarketBlock coinBlock;
    [SerializeField] private MarketBlock buckBlock;
    [SerializeField] private PackDetailPopup packDetailPopup;
    [SerializeField] private PackSummaryScreen packSummary;

    private List<UserMarketCard> dailyCards;
    /// <summary>
    /// Static, so a request made before the screen exists is still there in OnShow; null and -1
    /// mean none.
    /// </summary>
    private static string pendingPackName;
    private static int pendingBundleId = -1;

    public static void ShowMarket()
    {
        // Clears both so a leftover request does not open a detail.
        pendingPackName = null;
        pendingBundleId = -1;
        ScreenManager.ShowScreen(SCREEN_NAME, false);
    }

    public static void ShowPackDetail(string packName)
    {
        // Only the pack is set; in OnShow a matching pack wins over a pending bundle.
        pendingPackName = packName;
        ScreenManager.ShowScreen(SCREEN_NAME, false);
    }

    public static void ShowBundleDetail(int bundleId)
    {
        pendingBundleId = bundleId;
        ScreenManager.ShowScreen(SCREEN_NAME, false);
    }

    /// <summary>
    /// An unknown id gives false. With checkOwned, a bundle is hidden only when it has stadiums and
    /// the user owns all of them; with two stadiums and one owned, it still shows.
    /// </summary>
    public static bool ShouldShowBundle(int bundleId, bool checkOwned)
    {
        MarketBundle bundle = CardPackManager.Instance.MarketBundles.FirstOrDefault(b => b.id == bundleId);
        if (bundle == null)
            return false;

        List<ShardCardData> stadiums = bundle.cards.Where(card => card.type == ShardData.ShardType.Stadium).ToList();
        return !checkOwned || stadiums.Count == 0 || !stadiums.All(card => DatabaseManager.ActiveUser.OwnsStadium(card.id));
    }

    /// <summary>Opens a dealt pack in the pack open popup; onComplete runs when the popup closes.</summary>
    public static PackOpenPopup OpenPack(PackData packData, ShardCardPack cardPack, Action onComplete)
    {
        // The prefab is loaded by name from Resources on every call.
        GameObject go = Instantiate(Resources.Load<GameObject>(PACK_OPEN_POPUP));
        go.SetActive(true);
        PackOpenPopup popup = go.GetComponent<PackOpenPopup>();
        if (onComplete != null)
            popup.OnComplete += onComplete;
        popup.ShowPack(packData, cardPack);
        return popup;
    }

    /// <summary>The not-enough-currency popup: offers the currency store's page of that currency.</summary>
    public static void ShowCurrencyError(Currency.Type currencyType, Action onClose)
    {
        // Any type other than Coins is worded and routed as SeltaLor.
        bool coins = currencyType == Currency.Type.Coins;
        ModalPopup popup = PopupFactory.CreateModalPopup(
            string.Format("You do not have enough {0}. Would you like to get more?", coins ? "coins" : "SeltaLor"),
            coins ? "Not Enough Coins" : "Not Enough SeltaLor", PopupButtons.OKCancel);
        AudioController.Play("UI_Error");
        popup.GetResult(result =>
        {
            popup.Close();
            // OK opens the store page for that currency; onClose runs after either answer.
            if (result == PopupResult.OK)
                CurrencyStore.Show(coins ? CurrencyStore.Page.Coins : CurrencyStore.Page.SeltaLor);
            if (onClose != null)
                onClose();
        });
    }

    public static string CardName(ShardCardData card)
    {
        // Currencies, players, boosts, stadiums and uniforms are named by direct lookup; every
        // other type is treated as equipment, giving its name followed by the equipment type's
        // enum name.
        switch (card.type)
        {
            case ShardData.ShardType.Coins: return "Coins";
            case ShardData.ShardType.SeltaLor: return "SeltaLor";
            case ShardData.ShardType.Player: return DatabaseManager.PlayerDb.GetPlayerName(card.id);
            case ShardData.ShardType.Boost: return DatabaseManager.ConsumableDb.GetConsumable(card.id).Name + " Boost";
            case ShardData.ShardType.Stadium: return DatabaseManager.StadiumDB.GetStadiumNameFromID(card.id);
            case ShardData.ShardType.Uniform: return UniformDataManager.Instance.GetUniformById(card.id).ShortName;
        }
        EquipmentStore.eEquipmentType type = ShardManager.ShardToEquipmentTypeConversion(card.type);
        return string.Format("{0} {1}", DatabaseManager.EquipmentDb.GetEquipmentByType(card.id, type).Name, type);
    }

    public override void OnAwake()
    {
        base.OnAwake();
        // Wired once, so a buy click in the pack detail popup reaches PurchasePack.
        packDetailPopup.OnPurchaseClick += PurchasePack;
    }

    protected override void OnShow()
    {
        base.OnShow();
        CurrencyBar.Show();
        packDetailPopup.Hide();
        BuildBlocks();

        // A pack matches by its name or by its pack type's name.
        MarketPack pendingPack = CardPackManager.Instance.MarketPacks.FirstOrDefault(pack => pack.name == pendingPackName || pack.packType.ToString() == pendingPackName);
        MarketBundle pendingBundle = CardPackManager.Instance.MarketBundles.FirstOrDefault(bundle => bundle.id == pendingBundleId);
        // Both requests are cleared before use, so each is acted on once.
        pendingPackName = null;
        pendingBundleId = -1;
        if (pendingPack != null)
            ShowPackInfo(pendingPack);
        else if (pendingBundle != null)
            ConfirmPurchase(pendingBundle.name, pendingBundle.currencyType, pendingBundle.PurchasePrice(), () => PurchaseBundle(pendingBundle));
    }

    private void BuildBlocks()
    {
        // Each block is emptied before being refilled, so items from earlier shows are destroyed
        // rather than stacked.
        ClearBlock(bundleBlock);
        bundleBlock.ShowBundles(CardPackManager.Instance.MarketBundles.Where(bundle => ShouldShowBundle(bundle.id, true)).ToList());
        ClearBlock(dailyCardBlock);
        // Daily cards are reused from prefs until they expire, so a rebuild does not reroll them.
        dailyCards = RefreshDailyCards();
        dailyCardBlock.ShowMarketCards(dailyCards);
        ClearBlock(packBlock);
        packBlock.ShowMarketPacks(CardPackManager.Instance.MarketPacks.Where(pack => pack.IsActive).ToList(), "Card Packs");
        ClearBlock(coinBlock);
        coinBlock.ShowCoinItems(DatabaseManager.CoinIAPs.CoinItems);
        ClearBlock(buckBlock);
        buckBlock.ShowBuckItems(DatabaseManager.MLBuckIAPs.MLBuckItems);

        foreach (MarketBlock block in new[] { bundleBlock, dailyCardBlock, packBlock, coinBlock, buckBlock })
        {
            // A block with no items is hidden; the click handler goes on the newly made items
            // only.
            NGUITools.SetActive(block.gameObject, block.marketItems.Count > 0);
            foreach (MarketItem item in block.marketItems)
                item.OnItemClick += HandleItemClick;
        }
    }

    private static void ClearBlock(MarketBlock block)
    {
        // A block that has never been filled has no list and is skipped.
        if (block.marketItems == null)
            return;
        foreach (MarketItem item in block.marketItems)
            Destroy(item.gameObject);
        block.marketItems.Clear();
    }

    // The day's offers and whether each was bought, kept with the device's settings until they run out.
    private static List<UserMarketCard> RefreshDailyCards()
    {
        string saved = PlayerPrefs.GetString(DAILY_CARDS_PREF, string.Empty);
        // No saved value gives an empty list, which forces a new roll below.
        List<UserMarketCard> cards = string.IsNullOrEmpty(saved) ? new List<UserMarketCard>() : XElement.Parse(saved).Elements().Select(UserMarketCard.ParseFromXml).ToList();
        // All cards in a roll share one end time, so checking the first suffices; the list rerolls
        // when empty or expired.
        if (cards.Count == 0 || cards[0].TimeRemaining <= TimeSpan.Zero)
        {
            // Offers run until the start of the next day by TimeUtil's clock.
            DateTime end = TimeUtil.Now().Date.AddDays(1);
            // Stadiums the user owns are left out; the rest are shuffled with random sort keys and
            // the first three taken.
            cards = CardPackManager.Instance.MarketCards
                .Where(card => card.card.type != ShardData.ShardType.Stadium || !DatabaseManager.ActiveUser.OwnsStadium(card.card.id))
                .OrderBy(card => UnityEngine.Random.value)
                .Take(DAILY_CARD_COUNT)
                .Select(offer => new UserMarketCard { marketCard = offer, endTime = end })
                .ToList();
            // Saved at once so the same offers come back until they expire.
            SaveDailyCards(cards);
        }
        return cards;
    }

    private static void SaveDailyCards(List<UserMarketCard> cards)
    {
        // Stored as one unformatted XML string under a MarketCards root.
        PlayerPrefs.SetString(DAILY_CARDS_PREF, new XElement("MarketCards", cards.Select(card => card.ToXml())).ToString(SaveOptions.DisableFormatting));
        PlayerPrefs.Save();
    }

    private void HandleItemClick(MarketItem item)
    {
        AudioController.Play("UI_Click");
        // Checked in order: IAP item, pack, bundle, unbought card. A bought card does nothing, and
        // an item with none of these shows the no-ads popup.
        if (item.IapItem != null)
        {
            // Blocks are rebuilt only when the IAP purchase reports success.
            DatabaseManager.IAPManager.TriggerPurchaseIAP(item.IapItem, success => { if (success) BuildBlocks(); });
        }
        else if (item.Pack != null)
        {
            ShowPackInfo(item.Pack);
        }
        else if (item.Bundle != null)
        {
            MarketBundle bundle = item.Bundle;
            ConfirmPurchase(bundle.name, bundle.currencyType, bundle.PurchasePrice(), () => PurchaseBundle(bundle));
        }
        else if (item.Card != null && !item.Card.purchased)
        {
            UserMarketCard card = item.Card;
            ConfirmPurchase(CardName(card.marketCard.card), card.marketCard.currencyType, card.marketCard.cost, () => PurchaseCard(card));
        }
        else if (item.Card == null)
        {
            AdManager.DisplayNoAdsAvailablePopup();
        }
    }

    private void ShowPackInfo(MarketPack pack)
    {
        packDetailPopup.ShowPack(pack, CardPackManager.Instance.GetPackConfigByType(pack.packType, pack.name));
    }

    private void ConfirmPurchase(string name, Currency.Type currencyType, int price, Action purchase)
    {
        ModalPopup popup = PopupFactory.CreateModalPopup(string.Format("Buy {0} for {1}?", name, Currency.ToString(currencyType, price)), "Purchase", PopupButtons.OKCancel);
        popup.GetResult(result =>
        {
            popup.Close();
            // The purchase action runs only on OK; Cancel just closes.
            if (result == PopupResult.OK)
                purchase();
        });
    }

    private static bool TrySpend(Currency.Type currencyType, int price)
    {
        User user = DatabaseManager.ActiveUser;
        // For example, with 500 coins a price of 300 leaves 200 and returns true, while 600 shows
        // the error and changes nothing. The user is not saved here; callers save.
        if ((currencyType == Currency.Type.Coins ? user.Coins : user.SeltaLor) < price)
        {
            ShowCurrencyError(currencyType, null);
            return false;
        }

        if (currencyType == Currency.Type.Coins)
            user.Coins -= price;
        else
            user.SeltaLor -= price;
        AudioController.Play("UI_CashRegister");
        return true;
    }

    private static void Grant(ShardCardData card)
    {
        // Stadiums are restored to the user directly; every other card is added as shards with no
        // reveal UI.
        if (card.type == ShardData.ShardType.Stadium)
            DatabaseManager.ActiveUser.RestoreStadium(card.id);
        else
            ShardManager.Instance.AddShardsSilent(card);
    }

    private static void SaveUser()
    {
        DatabaseManager.UserDb.SaveList();
        if (DerbyNetwork.Instance.HasInternetConnection())
            DerbyNetwork.Instance.UpdateUserTrackerData();
    }

    private void PurchasePack(MarketPack pack)
    {
        PackData packData = CardPackManager.Instance.GetPackConfigByType(pack.packType, pack.name);
        // The config is checked first, so no currency is spent for a pack that cannot be dealt.
        if (packData == null || !TrySpend(pack.currencyType, pack.PurchasePrice()))
            return;

        packDetailPopup.Hide();
        // The pack is dealt and saved before the opening popup, so the saved result stands even if
        // the popup never finishes.
        ShardCardPack cardPack = CardPackManager.Instance.GeneratePack(packData);
        SaveUser();
        AnalyticsManager.TrackMarketPackPurchase(packData.PackName);
        // The summary and block rebuild wait until the opening popup completes.
        OpenPack(packData, cardPack, () =>
        {
            ShowSummary(cardPack);
            BuildBlocks();
        });
    }

    private void ShowSummary(ShardCardPack cardPack)
    {
        PackSummaryScreen summary = NGUITools.AddChild(gameObject, packSummary.gameObject).GetComponent<PackSummaryScreen>();
        summary.OnSummaryComplete += () => Destroy(summary.gameObject);
        summary.ShowSummary(cardPack);
    }

    private void PurchaseBundle(MarketBundle bundle)
    {
        if (!TrySpend(bundle.currencyType, bundle.PurchasePrice()))
            return;

        // Cards are granted before the packs; the save in OpenPacks also stores this spend and
        // these grants.
        foreach (ShardCardData card in bundle.cards)
            Grant(card);
        OpenPacks(bundle.packs, BuildBlocks, ShowSummary);
    }

    /// <summary>Deals the named packs (kept unopened and saved until each opening is saved) and opens them one after another.</summary>
    public static void OpenPacks(List<string> packNames, Action onComplete, Action<ShardCardPack> onPackOpened = null)
    {
        // Names with no config are dropped, and both queues keep the same order.
        Queue<PackData> packs = new Queue<PackData>(packNames.Select(CardPackManager.Instance.GetPackConfigByName).Where(pack => pack != null));
        // Every pack is dealt before any opens.
        Queue<ShardCardPack> cardPacks = new Queue<ShardCardPack>(packs.Select(CardPackManager.Instance.GeneratePack));
        SaveUser();
        OpenNext(packs, cardPacks, onComplete, onPackOpened);
    }

    private static void OpenNext(Queue<PackData> packs, Queue<ShardCardPack> cardPacks, Action onComplete, Action<ShardCardPack> onPackOpened)
    {
        // An empty list calls onComplete straight away.
        if (packs.Count == 0)
        {
            if (onComplete != null)
                onComplete();
            return;
        }
        ShardCardPack cardPack = cardPacks.Dequeue();
        // Each completion opens the next pack, so the popups appear one at a time and onPackOpened
        // runs after each one closes.
        OpenPack(packs.Dequeue(), cardPack, () =>
        {
            if (onPackOpened != null)
                onPackOpened(cardPack);
            OpenNext(packs, cardPacks, onComplete, onPackOpened);
        });
    }

    private void PurchaseCard(UserMarketCard card)
    {
        if (!TrySpend(card.marketCard.currencyType, card.marketCard.cost))
            return;

        Grant(card.marketCard.card);
        // The flag is saved with the daily list, so the card stays bought until the list rerolls
        // and further clicks on it do nothing.
        card.purchased = true;
        SaveDailyCards(dailyCards);
        SaveUser();
        BuildBlocks();
        ModalPopup popup = PopupFactory.CreateModalPopup(string.Format("{0} purchased!", CardName(card.marketCard.card)), PopupButtons.OK);
        popup.GetResult(result => popup.Close());
    }

    public void OnBackClicked()
    {
        ScreenManager.ShowScreen("MainMenu", false);
    }
}
