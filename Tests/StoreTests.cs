using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ObjectPersistence;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StoreTests
{
	private static readonly Device device = new Device(TextWriter.Null);

	// The Master scene's database, store parts and uniform renderer, and a screen manager that loads the front end and
	// shows the store; the card packs and uniforms as the CMS reads them; the save in a folder of its own.
	private static void StartAtTheStore(string cardPacksXml = null)
	{
		foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
			UnityEngine.Object.DestroyImmediate(root.gameObject);
		CardPackManager.Instance.ClearAllUnopenedPacks();
		Environment.SetEnvironmentVariable("HRD_DATA_PATH", Path.Combine(Path.GetTempPath(), "hrd-store-" + Guid.NewGuid().ToString("N")));
		Application.logMessageReceived += (text, stack, type) => File.AppendAllText("/tmp/storetest.log", type + ": " + text + "\n" + (type == LogType.Exception ? stack + "\n" : ""));
		UnityEngine.Random.InitState(7);
		Scenes.Register();
		SceneManager.RegisterScene("StoreTest", () =>
		{
			Host("Database");
			Host("BuildStoreScreens", "Master");
			new GameObject("UniformRenderer").AddComponent<UniformRenderer>();
			new GameObject("ScreenManager").AddComponent<ScreenManager>().defaultScreen = "Store";
		});
		CardPackManager.Instance.Init(cardPacksXml ?? File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Content", "playerdata", "CardPacks.xml")));
		SceneManager.Build("StoreTest", LoadSceneMode.Single);
		PlayerLoop.RunFor(1f);
		UniformDataManager.Instance.Init(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Content", "playerdata", "Uniforms.xml")));
		CardPackManager.Instance.GenerateAllAvailableCards();
	}

	private static object Host(string method, params object[] args)
	{
		return typeof(Scenes).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
	}

	private static T Live<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(c => c.gameObject.activeInHierarchy);
	}

	/// <summary>Taps through the pack open popup (open, then each card in and out) until it closes.</summary>
	private static void OpenThePack()
	{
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
		user.Coins = 1000;
		device.Run("tap Store/packBlock/marketItemParent/Bronze");
		Assert.True(Live<PackDetailPopup>() != null);

		device.Run("tap PackDetailPopup.ClickPurchaseButton");
		ModalPopup notEnough = Live<ModalPopup>();
		Assert.Equal("Not Enough Coins", notEnough.titleLabel.text);
		Assert.Equal(1000, user.Coins);
		Assert.Null(Live<PackOpenPopup>());
		Assert.Empty(CardPackManager.Instance.UnopenedPacksToXml().Elements());
		device.Run("tap ModalPopup.OnCancelClicked");
		PlayerLoop.RunFor(0.5f);

		user.Coins = 5000;
		device.Run("tap PackDetailPopup.ClickPurchaseButton");
		Assert.Equal(3500, user.Coins);
		Assert.Single(CardPackManager.Instance.UnopenedPacksToXml().Elements());
		Assert.Equal(3500, Reloaded().Coins);
		OpenThePack();
		Assert.Empty(CardPackManager.Instance.UnopenedPacksToXml().Elements());
		Assert.True(Live<PackSummaryScreen>() != null);
	}

	[Fact]
	public void APacksCardsAreDrawnByItsOddsAndSavedWhenItIsOpened()
	{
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
		card.ClickItem();
		Assert.Null(GameObject.Find("ItemSelect/ItemInfoPopup/equipButton"));
		device.Run("tap ItemSelect/ItemInfoPopup/buyButton");
		Assert.Equal(500, DatabaseManager.ActiveUser.Coins);
		device.Run("tap ItemSelect/ItemInfoPopup/equipButton");

		User user = Reloaded();
		Assert.Equal(3, user.ActiveBat);
		Assert.Contains(3, user.BatsOwned);
	}
}
