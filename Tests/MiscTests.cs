/*
 * Covers launch-time and front-end behaviour outside play: the data use agreement, terms and
 * credits, help links, offline purchases sent at login, render quality chosen at the device check,
 * pack unlock notifications and the rate-app prompt. Each test starts from GameTestBase's empty
 * world and either launches through the loader or builds Master directly. Opened captures the URLs
 * the game asks to open by listening to log messages, and Dispose restores the network
 * reachability that one test turns off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObjectPersistence;
using Sfs2X.Entities.Data;
using Sfs2X.Server;
using Sfs2X.Server.Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MiscTests : GameTestBase
{
	public override void Dispose()
	{
		base.Dispose();
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	// The URLs the device was asked to open while the action ran.
	private static List<string> Opened(Action action)
	{
		var opened = new List<string>();
		// Only messages starting with the 21-character prefix Application.OpenURL: count, and the
		// URL is whatever follows it.
		Application.LogCallback log = (text, stack, type) => { if (text.StartsWith("Application.OpenURL: ")) opened.Add(text.Substring(21)); };
		Application.logMessageReceived += log;
		try { action(); }
		finally { Application.logMessageReceived -= log; }
		return opened;
	}

	[Fact]
	public void TheDataUseAgreementIsAskedAtEachLaunchUntilAgreedItsAnswerSaved()
	{
		Launch();
		Assert.Equal("TERMS OF SERVICE", Live<DataUseAgreementPopup>().transform.Find("Header").GetComponent<UILabel>().text);
		// Cancel closes the popup and saves 0. The next launch asks again, and after OK saves 1,
		// the third launch shows no popup.
		Press<DataUseAgreementPopup>("OnCancelClick");
		Assert.Null(Live<DataUseAgreementPopup>());
		Assert.Equal(0, PlayerPrefs.GetInt("DataUseAgreement", -1));

		Launch();
		Press<DataUseAgreementPopup>("OnOkayClick");
		Assert.Equal(1, PlayerPrefs.GetInt("DataUseAgreement", -1));

		Launch();
		Assert.Null(Live<DataUseAgreementPopup>());
	}

	[Fact]
	public void TheTermsLoadWithTheDatabaseAndTheOptionsCreditsButtonShowsTheCredits()
	{
		Launch();
		TermsAndConditionsData terms = Live<TermsAndConditionsDB>().m_termsData;
		Assert.StartsWith("By playing Home Run Derby", terms.Text);
		Assert.Contains("CYVERA", terms.Copyright);

		ScreenManager.ShowScreen("Options", false);
		PlayerLoop.RunFor(1f);
		Press<Options>("OnCreditsClicked");
		PlayerLoop.RunFor(1f);
		Assert.Equal("Credits", ScreenManager.GetCurrentScreenName());
		Assert.Contains(Live<ScreenBaseTemplate>().GetComponentsInChildren<UILabel>(), l => l.text == "Engineering");
	}

	[Fact]
	public void TheHelpPanelsLinksAskTheDeviceToOpenTheirPages()
	{
		Launch();
		List<string> opened = Opened(() =>
		{
			// The three help links are pressed in order inside Opened, so the list must hold the
			// two help pages followed by the tuned do-not-sell URL.
			Press<RightDropDown>("OnTabClicked");
			foreach (string link in new[] { "OnTermsClicked", "OnPrivacyClicked", "OnDoNotSellClicked" })
				Press<DropDownHelp>(link);
		});
		Assert.Equal(new[] { "http://m.sportsleague.example/help/terms", "http://m.sportsleague.example/help/privacy",
			DatabaseManager.TunableDB.TunableData.DoNotSellUrl }, opened);
	}

	[Fact]
	public void WhatWasBoughtOfflineIsSentOnceTheServerAnswersTheLoginAndThenForgotten()
	{
		GameServerStandIn server = GameServerStandIn.Install(SfsServerStandIn.Instance = new SfsServerStandIn());
		Load("Master", DatabaseManager.IsReady);
		// With no connection, both purchases are queued and saved under the Offline key.
		Application.internetReachability = NetworkReachability.NotReachable;
		OfflineTransactionManager.Instance.AddEquipmentTransaction(EquipmentStore.eEquipmentType.Bat, 3, Currency.Type.Coins, 400);
		OfflineTransactionManager.Instance.AddCoinTransaction(250);
		Assert.True(PlayerPrefs.HasKey("Offline"));

		// Once the connection is back, connecting sends them at login. The bat's 400 coins spent
		// and the 250 coins gained give a net of 250 - 400 = -150, and bat 3 is listed.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		DerbyNetwork.Instance.Connect(false);
		PlayerLoop.RunFor(2f);
		ISFSObject sent = server.Players.Single().Tracker.GetSFSObject("offline_transactions");
		Assert.Equal(-150, sent.GetInt("coins"));
		Assert.Equal(new[] { 3 }, sent.GetIntArray("bats"));
		Assert.False(OfflineTransactionManager.Instance.HasPendingTransactions);
		Assert.False(PlayerPrefs.HasKey("Offline"));
	}

	[Fact]
	public void ThePauseMenusQualityIsKeptForTheNextLaunchAndTheJumbotronShowsOnlyAtTheTop()
	{
		SetRenderQuality.currentDeviceQuality = SetRenderQuality.DeviceQuality.Low;
		// Starting from Low, the device check picks Android_HighIQ, which reads as High below.
		SceneManager.Build("DeviceCheck", LoadSceneMode.Single);
		Assert.Equal(SetRenderQuality.DeviceQuality.Android_HighIQ, SetRenderQuality.currentDeviceQuality);
		Load("Master", DatabaseManager.IsReady);
		GameMode.SetGameMode(eGameMode.Authentic);
		SceneManager.Build("MainScene", LoadSceneMode.Additive);
		GameObject.Find("/GameModes").GetComponent<GetGameObjectForMode>().GameObjectForMode().SetActive(true);
		GameObject jumbotron = UnityEngine.Object.FindObjectOfType<JumboTron>().gameObject;
		var shown = new System.IO.StringWriter();
		var device = new Device(shown);

		// A tap reaches only a button on screen: the hidden pause menu's + is none, and the quality stays.
		device.Run("tap PauseMenu.OnPauseMenuQualityLevelIncrease");
		Assert.Equal("no active button for PauseMenu.OnPauseMenuQualityLevelIncrease", shown.ToString().Trim());
		Assert.Equal("High", SetRenderQuality.GetDeviceQualityName());
		ScreenManager.ShowScreen("PauseMenu", false);
		PlayerLoop.RunFrame();
		device.Run("tap PauseMenu.OnPauseMenuQualityLevelIncrease");
		// One step up from High is Super High, with the jumbotron on; two steps down reach Medium
		// and switch it off.
		Assert.Equal("Super High", SetRenderQuality.GetDeviceQualityName());
		Assert.True(jumbotron.activeSelf);
		device.Run("tap PauseMenu.OnPauseMenuQualityLevelDecrease");
		device.Run("tap PauseMenu.OnPauseMenuQualityLevelDecrease");
		Assert.Equal("Medium", SetRenderQuality.GetDeviceQualityName());
		Assert.False(jumbotron.activeSelf);

		SetRenderQuality.currentDeviceQuality = SetRenderQuality.DeviceQuality.Low;
		// The device check now picks Android_MediumIQ, so the Medium chosen in the pause menu was
		// kept.
		SceneManager.Build("DeviceCheck", LoadSceneMode.Single);
		Assert.Equal(SetRenderQuality.DeviceQuality.Android_MediumIQ, SetRenderQuality.currentDeviceQuality);
	}

	[Fact]
	public void AWonPacksUnlockStartedFromItsHomeSlotSavesItsLocalNotificationForWhenItIsReady()
	{
		LaunchPastOnboarding();
		// The victory pack lands in the first home slot, and pressing that slot opens the unlock
		// popup titled with the pack's name.
		PackData won = RewardManager.Instance.AddMultiplayerVictoryPack();
		PackSlot slot = GameObject.Find("MainMenu/PackSlots/Slot0").GetComponent<PackSlot>();
		Assert.True(Buttons.Press(slot, "OnPackClick"));
		PlayerLoop.RunFor(0.5f);
		Assert.Equal(won.PackName, Live<PackUnlockPopup>().transform.Find("packTitleLabel").GetComponent<UILabel>().text);
		Press<PackUnlockPopup>("ClickStartUnlock");

		PackReward unlocking = RewardManager.Instance.ActiveTimer();
		// Reloading from file shows the notification was saved: one entry, firing at the unlock
		// timer's end and naming the pack.
		DatabaseManager.UserDb.LoadFromFile(true);
		EventNotification saved = DatabaseManager.UserDb.GetUser(0).EventNotifications.Single();
		Assert.Equal(unlocking.TimerEndTime.ToString(), saved.fireDate.ToString());
		Assert.Equal("Your " + won.PackName + " is ready to open!", saved.alertBody);
	}

	[Fact]
	public void TheRateAppAnswerIsSavedNotNowWaitsTheTunedLaunchesRateNowOpensTheStorePage()
	{
		Launch();
		// Zeroing the countdown and the last-asked time lets the prompt show now.
		DatabaseManager.ActiveUser.CountUntilAskRate = 0;
		DatabaseManager.ActiveUser.LastRateMessageTime = DateTime.MinValue;
		Assert.Empty(Opened(() =>
		{
			AppReviewManager.TryShowAppReviewPopup(() => { });
			Live<RateAppPopup>().notNowButton.SendMessage("OnClick");
			PlayerLoop.RunFor(0.5f);
		}));
		// Not now opens nothing, resets the countdown to the tuned launch count and leaves the app
		// unrated, as read back from file.
		Assert.Null(Live<RateAppPopup>());
		DatabaseManager.UserDb.LoadFromFile(true);
		Assert.Equal(DatabaseManager.TunableDB.TunableData.AppRating.Launches, DatabaseManager.UserDb.GetUser(0).CountUntilAskRate);
		Assert.False(DatabaseManager.UserDb.GetUser(0).HasRatedApp);

		Launch();
		DatabaseManager.ActiveUser.CountUntilAskRate = 0;
		DatabaseManager.ActiveUser.LastRateMessageTime = DateTime.MinValue;
		List<string> opened = Opened(() =>
		{
			AppReviewManager.TryShowAppReviewPopup(() => { });
			Live<RateAppPopup>().rateAppButton.SendMessage("OnClick");
			PlayerLoop.RunFor(0.5f);
		});
		// Rate now opens the store page for this app's identifier and saves the app as rated.
		Assert.Equal(new[] { "market://details?id=" + Application.identifier }, opened);
		DatabaseManager.UserDb.LoadFromFile(true);
		Assert.True(DatabaseManager.UserDb.GetUser(0).HasRatedApp);
	}
}
