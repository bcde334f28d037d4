/*
 * Tests store buying, card pack opening, equipment and player purchases, currency-store items and
 * server-set sales through scripted taps. A shared Device runs tap commands given as an object
 * path or as Component.Method. StartAtTheStore seeds the random generator, empties the card packs
 * and loads Master until the store and the market packs are in. It then optionally swaps in test
 * packs and shows the market. Reloaded rereads the user file so checks see saved values, and
 * Dispose clears unopened packs so the next test does not count them.
 */
using System.IO;
using System.Linq;
using ObjectPersistence;
using UnityEngine;
using Xunit;

public class StoreTests : GameTestBase
{
	/// <summary>
	/// TextWriter.Null discards everything the device writes.
	/// </summary>
	private static readonly Device device = new Device(TextWriter.Null);

	public override void Dispose()
	{
		base.Dispose();
		CardPackManager.Instance.ClearAllUnopenedPacks();
	}

	// The Master scene until the database and the front end are in (the CMS has read the card packs and uniforms), then
	// the store; other card packs replace the content's when given.
	private static void StartAtTheStore(string cardPacksXml = null)
	{
		UnityEngine.Random.InitState(7);
		// Emptying the packs first means the wait below ends only once the content's packs have
		// been read in again.
		CardPackManager.Instance.Init("<CardPacks />");
		Load("Master", () => DatabaseManager.IsReady() && ScreenManager.GetLoadedScreen("Store") != null && CardPackManager.Instance.MarketPacks.Count != 0);
		if (cardPacksXml != null)
			CardPackManager.Instance.Init(cardPacksXml);
		Market.ShowMarket();
		PlayerLoop.RunFor(0.5f);
	}

	/// <summary>Taps through the pack open popup (open, then each card in and out) until it closes.</summary>
	private static void OpenThePack()
	{
		// At most 60 taps, 1.5 seconds apart, enough for the open step and each card; the popup
		// must have closed by the end.
		for (int i = 0; i < 60 && Live<PackOpenPopup>() != null; i++)
		{
			device.Run("tap PackOpenPopup.HandleNextClick");
			PlayerLoop.RunFor(1.5f);
		}
		Assert.Null(Live<PackOpenPopup>());
	}

	private static User Reloaded()
	{
		DatabaseManager.UserDb.LoadFromFile(false);
		return DatabaseManager.ActiveUser;
	}

	[Fact]
	public void APackBoughtWithCoinsCostsItsPriceAndWithoutEnoughCoinsTheNotEnoughPopupShowsAndNothingChanges()
	{
		StartAtTheStore();
		User user = DatabaseManager.ActiveUser;
		// With 1000 coins Bronze cannot be bought. With 5000 it leaves 3500, so its price is 1500,
		// the same as the original price shown in the sale test.
		user.Coins = 1000;
		device.Run("tap Store/packBlock/marketItemParent/Bronze");
		Assert.True(Live<PackDetailPopup>() != null);

		device.Run("tap PackDetailPopup.ClickPurchaseButton");
		ModalPopup notEnough = Live<ModalPopup>();
		Assert.Equal("Not Enough Coins", notEnough.titleLabel.text);
		Assert.Equal(1000, user.Coins);
		Assert.Null(Live<PackOpenPopup>());
		Assert.Empty(CardPackManager.Instance.UnopenedPacksToXml().Elements());
		// Cancel closes only the warning, so the detail popup's purchase button can be tapped
		// again.
		device.Run("tap ModalPopup.OnCancelClicked");
		PlayerLoop.RunFor(0.5f);

		user.Coins = 5000;
		device.Run("tap PackDetailPopup.ClickPurchaseButton");
		Assert.Equal(3500, user.Coins);
		Assert.Single(CardPackManager.Instance.UnopenedPacksToXml().Elements());
		// The spent coins are already in the saved file before the pack is opened.
		Assert.Equal(3500, Reloaded().Coins);
		OpenThePack();
		Assert.Empty(CardPackManager.Instance.UnopenedPacksToXml().Elements());
		Assert.True(Live<PackSummaryScreen>() != null);
	}

	[Fact]
	public void APacksCardsAreDrawnByItsOddsAndSavedWhenItIsOpened()
	{
		// Coins have odds 0, so all 6 cards are single Boosts: consumables rise by 6 and coins
		// stay the same.
		StartAtTheStore("<CardPacks><Pack level=\"Custom\" name=\"Boosts\" totalNumber=\"6\">" +
			"<Card type=\"Coins\" rarity=\"Common\" odds=\"0\" rangeMin=\"500\" rangeMax=\"500\" />" +
			"<Card type=\"Boost\" rarity=\"Common\" odds=\"1\" min=\"1\" max=\"1\" /></Pack></CardPacks>");
		User user = DatabaseManager.ActiveUser;
		int coins = user.Coins;
		int boosts = user.ConsumablesOwned.Sum(c => c.Count);

		Market.OpenPacks(new System.Collections.Generic.List<string> { "Boosts" }, null);
		OpenThePack();

		user = Reloaded();
		Assert.Equal(coins, user.Coins);
		Assert.Equal(boosts + 6, user.ConsumablesOwned.Sum(c => c.Count));
	}

	[Fact]
	public void ABatBoughtAndEquippedInItemSelectIsTheActiveBatOnceSaved()
	{
		StartAtTheStore();
		DatabaseManager.ActiveUser.Coins = 3000;
		ScreenManager.ShowScreen("PlayerHub", false);
		PlayerLoop.RunFor(0.5f);
		device.Run("tap PlayerHub.OnBatButtonClick");
		PlayerLoop.RunFor(3f);
		Assert.Equal("ItemSelect", ScreenManager.GetCurrentScreenName());

		ItemSelectCard card = UnityEngine.Object.FindObjectsOfType<ItemSelectCard>().First(c => c.gameObject.activeInHierarchy && c.Equipment.Id == 3);
		Assert.True(Buttons.Press(card, "ClickItem"));
		// Before the bat is bought its info popup has no equip button.
		Assert.Null(GameObject.Find("ItemSelect/ItemInfoPopup/equipButton"));
		device.Run("tap ItemSelect/ItemInfoPopup/buyButton");
		// Bat 3 costs 2500 here: 3000 minus 2500 leaves 500.
		Assert.Equal(500, DatabaseManager.ActiveUser.Coins);
		device.Run("tap ItemSelect/ItemInfoPopup/equipButton");

		User user = Reloaded();
		Assert.Equal(3, user.ActiveBat);
		Assert.Contains(3, user.BatsOwned);
	}

	[Fact]
	public void ANewUsersStarterPlayerIsAtBatAndItsStarterBatUpgradesWithItsShards()
	{
		StartAtTheStore();
		ScreenManager.ShowScreen("PlayerHub", false);
		PlayerLoop.RunFor(0.5f);
		device.Run("tap PlayerButtonCard.FireButtonClick");
		PlayerLoop.RunFor(1f);
		Assert.Equal("AT BAT", GameObject.Find("PlayerSelect/PlayerInfoPopup/equipButton/Label").GetComponent<UILabel>().text);

		// Fifteen bat shards for the starter bat id 0 are enough to upgrade it to level 2 through
		// the info popup.
		ShardManager.Instance.AddShardsSilent(new ShardCardData { type = ShardData.ShardType.Bat, id = 0, shards = 15 });
		ScreenManager.ShowScreen("PlayerHub", false);
		PlayerLoop.RunFor(0.5f);
		device.Run("tap PlayerHub.OnBatButtonClick");
		PlayerLoop.RunFor(3f);
		UnityEngine.Object.FindObjectsOfType<ItemSelectCard>().First(c => c.gameObject.activeInHierarchy && c.Equipment.Id == 0).ClickItem();
		device.Run("tap ItemSelect/ItemInfoPopup/upgradeButton");
		Assert.Equal(600, DatabaseManager.ActiveUser.Coins);
		Assert.Equal(2, ShardManager.Instance.GetShardByTypeAndId(ShardData.ShardType.Bat, 0).Level);
	}

	[Fact]
	public void APlayerBoughtInPlayerSelectIsAtBatOnceItsAnimationEndsAndAnOwnedOneIsChosenByItsButton()
	{
		StartAtTheStore();
		User user = DatabaseManager.ActiveUser;
		// SeltaLor goes from 1000 to 650, so the first listed player, 171, costs 350.
		user.SeltaLor = 1000;
		ScreenManager.ShowScreen("PlayerHub", false);
		PlayerLoop.RunFor(0.5f);
		device.Run("tap PlayerButtonCard.FireButtonClick");
		PlayerLoop.RunFor(1f);
		device.Run("tap PlayerSelect/PlayerList/listGrid/listItemTemplate(Clone)");
		device.Run("tap PlayerInfoPopup.PurchasePlayer");
		UIButton close = GameObject.Find("PlayerSelect/PlayerInfoPopup/closeButton").GetComponent<UIButton>();
		// The close button stays disabled while the purchase animation runs and is enabled again
		// after 1.5 seconds.
		Assert.False(close.isEnabled);
		PlayerLoop.RunFor(1.5f);
		Assert.True(close.isEnabled);
		Assert.Equal("AT BAT", GameObject.Find("PlayerSelect/PlayerInfoPopup/equipButton/Label").GetComponent<UILabel>().text);
		Assert.Equal(171, user.PlayerUsed);
		Assert.Equal(650, user.SeltaLor);

		// A second one bought is at bat; the first, chosen again in the list, is made so by its button.
		Choose("173:");
		device.Run("tap PlayerInfoPopup.PurchasePlayer");
		PlayerLoop.RunFor(1.5f);
		Choose("171:");
		// A player who is owned but not at bat offers SELECT PLAYER, and pressing it makes 171 the
		// saved choice.
		Assert.Equal("SELECT PLAYER", GameObject.Find("PlayerSelect/PlayerInfoPopup/equipButton/Label").GetComponent<UILabel>().text);
		device.Run("tap PlayerInfoPopup.EquipPlayer");
		Assert.Equal(171, Reloaded().PlayerUsed);
	}

	private static void Choose(string listItem)
	{
		// List items are matched by a label that starts with the player id and a colon; Single
		// throws unless exactly one matches.
		UnityEngine.Object.FindObjectsOfType<PlayerSelectListItem>().Single(i => i.label.text.StartsWith(listItem)).SendMessage("OnClick");
	}

	[Fact]
	public void ARealMoneyItemOfTheCurrencyStoreFailsUnpaidWithItsPopupAndGrantsNothing()
	{
		StartAtTheStore();
		User user = DatabaseManager.ActiveUser;
		int tickets = user.TicketsMax;
		CurrencyStore.Show(CurrencyStore.Page.Tickets);
		PlayerLoop.RunFor(1f);
		device.Run("tap CurrencyStore/TicketPage/TicketItem0");
		PlayerLoop.RunFor(1f);

		// An unpaid real-money ticket item ends with error 20005, shows no success label, and
		// leaves the saved ticket maximum and the doubler unchanged.
		ModalPopup failed = Live<ModalPopup>();
		Assert.Equal("Error", failed.titleLabel.text);
		Assert.EndsWith("Error Code: 20005", failed.Text);
		Assert.Null(Live<LabelPopup>());
		Assert.Equal(tickets, Reloaded().TicketsMax);
		Assert.False(user.TicketDoubler);
	}

	[Fact]
	public void ACoinItemPaidThroughBillingGrantsItsCoinsOnceSavesThemAndReportsThePurchase()
	{
		// A new run's analytics and billing listeners (earlier tests' launches left theirs).
		typeof(CYVERA.Analytics.AnalyticsManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		// Every static delegate field on GoogleIABManager is cleared, so only this launch's
		// listeners react to the purchase.
		foreach (var listeners in typeof(Prime31.GoogleIABManager).GetFields().Where(f => typeof(System.Delegate).IsAssignableFrom(f.FieldType)))
			listeners.SetValue(null, null);
		Prime31.GoogleIAB.ListProductForTest(new Prime31.GoogleSkuInfo { productId = "hb_derby_coins_small", title = "Coins", description = "5,000 coins", price = "0.99", priceCurrencyCode = "USD" });
		Launch();
		Press<DataUseAgreementPopup>("OnOkayClick");
		Press<SplashScreenContent>("OnAdvanceClicked");
		int coins = DatabaseManager.ActiveUser.Coins;
		Press<CurrencyBar>("OnCoinsClicked");
		PlayerLoop.RunFor(1f);
		CoinItem item = DatabaseManager.CoinIAPs.CoinItems.Find(i => i.IsAvailable);
		Prime31.GoogleIAB.ApprovePurchaseForTest(item.ProductID);
		var logged = new System.Collections.Generic.List<string>();
		// Log output is captured only around the tap, to find the purchase event the analytics
		// wrote.
		Application.LogCallback log = (text, trace, type) => logged.Add(text);
		Application.logMessageReceived += log;
		device.Run("tap CurrencyStore/CoinPage/CoinItem0");
		PlayerLoop.RunFor(2f);
		Application.logMessageReceived -= log;
		Assert.Contains(logged, l => l.StartsWith("Flurry.LogEvent: IAP_Confirmed {IAP_Id=hb_derby_coins_small, IAP_Price=0.99"));

		// The grant is rounded up: an amount of 1001 with a multiplier of 1.25 gives 1251.25,
		// which becomes 1252.
		int granted = Mathf.CeilToInt(item.CoinAmount * item.Multiplier);
		Assert.Equal(coins + granted, Reloaded().Coins);
		// Tapping the item again grants nothing more, so the saved coins stay at the same total.
		device.Run("tap CurrencyStore/CoinPage/CoinItem0");
		PlayerLoop.RunFor(2f);
		Assert.Equal(coins + granted, Reloaded().Coins);
	}

	/// <summary>
	/// Values are put by type: int, string, string[] and ISFSObject; anything else must be an
	/// ISFSObject[] and becomes an SFSArray, or the cast throws.
	/// </summary>
	private static Sfs2X.Entities.Data.SFSObject Sfs(params object[] pairs)
	{
		var sfs = new Sfs2X.Entities.Data.SFSObject();
		for (int i = 0; i < pairs.Length; i += 2)
		{
			if (pairs[i + 1] is int n) sfs.PutInt((string)pairs[i], n);
			else if (pairs[i + 1] is string text) sfs.PutUtfString((string)pairs[i], text);
			else if (pairs[i + 1] is string[] texts) sfs.PutUtfStringArray((string)pairs[i], texts);
			else if (pairs[i + 1] is Sfs2X.Entities.Data.ISFSObject obj) sfs.PutSFSObject((string)pairs[i], obj);
			else
			{
				var array = new Sfs2X.Entities.Data.SFSArray();
				foreach (var item in (Sfs2X.Entities.Data.ISFSObject[])pairs[i + 1]) array.AddSFSObject(item);
				sfs.PutSFSArray((string)pairs[i], array);
			}
		}
		return sfs;
	}

	[Fact]
	public void ASaleAndABundleShowTheirPricesAndAStadiumCardBoughtWithSeltaLorIsOwnedOnceSaved()
	{
		StartAtTheStore();
		// The bundle is sold for 700 and the Bronze pack for 1200, both within sale windows that
		// include the current date.
		ConfigurationManager.ApplyConfigOverrides(Sfs(
			"marketBundles", new[] { Sfs("id", 2, "name", "Power Bundle", "currencyType", "Coins", "cost", 900, "packs", new[] { "Bronze" },
				"cards", new[] { Sfs("shardType", "SeltaLor", "shards", 5) }, "saleData", Sfs("StartDate", "2000-01-01", "EndDate", "2099-01-01", "SalePrice", 700)) },
			"packSales", new[] { Sfs("packName", "Bronze", "saleData", Sfs("StartDate", "2000-01-01", "EndDate", "2099-01-01", "SalePrice", 1200)) }), false);
		// Going to the hub and showing the market again rebuilds the store with the overrides
		// applied.
		ScreenManager.ShowScreen("PlayerHub", false);
		PlayerLoop.RunFor(0.5f);
		Market.ShowMarket();
		PlayerLoop.RunFor(0.5f);
		Assert.Equal("1,200", GameObject.Find("Store/packBlock/marketItemParent/Bronze/priceLabel").GetComponent<UILabel>().text);
		Assert.Equal("1,500", GameObject.Find("Store/packBlock/marketItemParent/Bronze/originalPriceLabel").GetComponent<UILabel>().text);
		Assert.Equal("700", GameObject.Find("Store/bundleBlock/marketItemParent/PowerBundle/priceLabel").GetComponent<UILabel>().text);

		MarketItem stadium = UnityEngine.Object.FindObjectsOfType<MarketItem>().First(item => item.Card != null && item.Card.marketCard.card.type == ShardData.ShardType.Stadium);
		User user = DatabaseManager.ActiveUser;
		// Giving the stadium card's cost plus 2 leaves exactly 2 after the purchase.
		user.SeltaLor = stadium.Card.marketCard.cost + 2;
		Assert.False(user.OwnsStadium(stadium.Card.marketCard.card.id));
		device.Run("tap Store/dailyCardBlock/marketItemParent/" + stadium.name);
		device.Run("tap ModalPopup.OnOKClicked");
		Assert.Equal(2, user.SeltaLor);
		// Ownership is checked on the reloaded user, so the stadium must have been saved.
		Assert.True(Reloaded().OwnsStadium(stadium.Card.marketCard.card.id));
	}
}
