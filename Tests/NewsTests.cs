/*
 * Drives the inbox, the onboarding tutorial, the daily reward and interstitial, and the news feed
 * through their button handlers, relaunching in between to check what the save carries over. The
 * gift test also writes the save under one culture and reads it back under another. Step waits a
 * second, checks the tutorial state and presses OK on the onboarding popup, so each call both
 * asserts a step and moves past it. After every test the base teardown runs and then the
 * singletons are reset.
 */
using System.Linq;
using ObjectPersistence;
using UnityEngine;
using Xunit;

public class NewsTests : GameTestBase
{
	public override void Dispose()
	{
		base.Dispose();
		GameFlowTests.ResetSingletons();
	}

	[Fact]
	public void AnInboxGiftIsOpenedFromTheListAndCollectedIntoTheUsersUnopenedPacksOnce()
	{
		Launch();
		InboxManager.Instance.AddPackMessage("Silver", "A GIFT", "A silver pack for you.");
		ScreenManager.ShowScreen("Inbox", false);
		PlayerLoop.RunFor(1f);
		// One unread message: the gift just added.
		Assert.Equal("1", Live<Inbox>().transform.Find("List/UnreadCount").GetComponent<UILabel>().text);
		Assert.Equal("A GIFT", Live<InboxMessageView>().transform.Find("Title").GetComponent<UILabel>().text);

		Press<InboxMessageView>("FireActionButtonClick");
		InboxMessagePack detail = Live<InboxMessagePack>();
		Assert.Equal("A silver pack for you.", detail.transform.Find("Message").GetComponent<UILabel>().text);
		Assert.True(detail.transform.Find("ClaimButton").gameObject.activeSelf);

		Press<InboxMessagePack>("ClickClaim");
		// Claiming puts exactly one pack among the unopened ones and swaps the claim button for
		// the claimed mark.
		Assert.Single(CardPackManager.Instance.UnopenedPacksToXml().Elements());
		Assert.False(detail.transform.Find("ClaimButton").gameObject.activeSelf);
		Assert.True(detail.transform.Find("Claimed").gameObject.activeSelf);
		InboxMessage message = InboxManager.Instance.ReadMessages().Single();
		Assert.True(message.collected);

		// A second collect of the same message is refused and adds no second pack.
		Assert.False(InboxManager.Instance.TryCollectPackReward(message));
		Assert.Single(CardPackManager.Instance.UnopenedPacksToXml().Elements());

		// The pause message goes to the live DatabaseManager before the relaunch, which must then
		// still show the single pack and the collected flag.
		UnityEngine.Object.FindObjectOfType<DatabaseManager>().SendMessage("OnApplicationPause", true);
		Launch();
		Assert.Single(CardPackManager.Instance.UnopenedPacksToXml().Elements());
		Assert.True(InboxManager.Instance.ReadMessages().Single(m => m.title == "A GIFT").collected);

		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// The save is written under en-US and read under de-DE, where decimal and date formats
		// differ. The finally block restores the run's own culture.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
		DatabaseManager.UserDb.SaveList();
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			Launch();
			Assert.True(InboxManager.Instance.ReadMessages().Single(m => m.title == "A GIFT").collected);
		}
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void AnInboxOfferWhoseInterstitialHasEndedStillOpensAndClosesBackToTheList()
	{
		Launch();
		// Interstitial id 99 stands for an offer that has ended, yet its message must still open.
		InboxManager.Instance.AddInterstitialMessage(99, "ENDED OFFER", "An offer no longer running.");
		ScreenManager.ShowScreen("Inbox", false);
		PlayerLoop.RunFor(1f);
		Press<InboxMessageView>("FireActionButtonClick");
		PlayerLoop.RunFor(0.5f);
		UIWidget offer = Live<InboxMessageInterstitial>().GetComponent<UIWidget>();
		// Alpha 1 after half a second means the offer is fully shown. Closing it must fade it to 0
		// and bring the list back to full alpha.
		Assert.Equal(1f, offer.alpha);

		Press<Inbox>("CloseMessage");
		PlayerLoop.RunFor(0.5f);
		Assert.Equal(0f, offer.alpha);
		Assert.Equal(1f, Live<Inbox>().transform.Find("List").GetComponent<UIWidget>().alpha);
	}

	[Fact]
	public void ANewUsersOnboardingTakesEachStepInOrderThroughItsButtonsResumesAfterARelaunchAndEndsComplete()
	{
		// A fixed seed makes UnityEngine.Random give the same draws on every run.
		UnityEngine.Random.InitState(3);
		Launch();
		Assert.Equal(OnboardingManager.eStage.Start, DatabaseManager.ActiveUser.OnboardingState);
		Press<SplashScreenContent>("OnAdvanceClicked");
		Press<BottomNav>("OnPlayerHubClicked");
		Press<BottomNav>("OnHomeClicked");
		// Exactly one onboarding popup may be up after going to the hub and back home.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<OnboardingPopup>());
		Step(Inventory.TutorialState.Start);
		// PLAY before the first game replays the step's message and opens nothing.
		Press<MainMenu>("OnPlayClicked");
		Assert.Equal("MainMenu", ScreenManager.GetCurrentScreenName());
		Assert.Equal(Localization.Localize("$Onboard_Welcome_Message"), Live<OnboardingPopup>().transform.Find("Message").GetComponent<UILabel>().text);
		Step(Inventory.TutorialState.Pack);
		Press<MainMenu>("OnFreePackClicked");
		// Up to ten reveals, each given 1.5 seconds before NEXT is pressed, until the pack popup
		// is gone.
		for (int i = 0; i < 10 && Live<PackOpenPopup>() != null; i++)
		{
			PlayerLoop.RunFor(1.5f);
			Buttons.Press(Live<PackOpenPopup>(), "HandleNextClick");
		}
		Step(Inventory.TutorialState.PlayerSelectable);

		Press<BottomNav>("OnPlayerHubClicked");
		// The state is still PlayerSelectable after opening the hub, and the popup shown there is
		// confirmed too.
		Step(Inventory.TutorialState.PlayerSelectable);
		Press<PlayerButtonCard>("FireButtonClick");
		// Single asserts that the pack made exactly one available player unlockable through
		// shards.
		Player unlocked = DatabaseManager.PlayerDb.GetAllAvailablePlayers().Single(p => ShardManager.Instance.IsUnlockAvailable(ShardData.ShardType.Player, p.Id));
		// The list's items share one name: the pack's player is touched as the n-th.
		int n = UnityEngine.Object.FindObjectsOfType<PlayerSelectListItem>().ToList().FindIndex(i => i.label.text.StartsWith(unlocked.Id + ":")) + 1;
		// FindIndex counts from 0 and the touch path counts from 1, so a match at index 2 is
		// touched as #3.
		Assert.True(Buttons.Touch("PlayerSelect/PlayerList/listGrid/listItemTemplate(Clone)#" + n));
		PlayerLoop.RunFor(0.5f);
		Press<PlayerInfoPopup>("UnlockPlayer");
		PlayerLoop.RunFor(1f);
		// Unlocking makes that player the one in use and leaves the hub showing.
		Assert.Equal(unlocked.Id, DatabaseManager.ActiveUser.PlayerUsed);
		Assert.Equal("PlayerHub", ScreenManager.GetCurrentScreenName());

		Launch();
		// After a relaunch mid-tutorial, the splash's tutorial label must offer to resume, and the
		// flow continues from the bat step.
		Assert.Equal("RESUME TUTORIAL", Live<SplashScreenContent>().GetComponentsInChildren<UILabel>().First(l => l.text.Contains("TUTORIAL")).text);
		Press<SplashScreenContent>("OnAdvanceClicked");
		Press<BottomNav>("OnPlayerHubClicked");
		Step(Inventory.TutorialState.BatSelectable);
		Press<PlayerHub>("OnBatButtonClick");
		PlayerLoop.RunFor(1f);
		Assert.True(Buttons.Touch("ItemSelect/ItemGrid/Scroller/Grid - Bat/Bat card - Stock Ash"));
		Press<ItemInfoPopup>("UpgradeItem");
		Step(Inventory.TutorialState.BoostSelectable);
		Press<PlayerHub>("OnPassivesButtonClick");
		PlayerLoop.RunFor(1f);
		Assert.True(Buttons.Touch("ItemSelect/ItemGrid/Scroller/Grid - PassiveBoost/boost card - Power Surge"));
		Press<ItemInfoPopup>("EquipItem");
		Step(Inventory.TutorialState.BattingTutorial);

		RunUntil(() => ScreenManager.GetCurrentScreenName() == "Hud", 30f);
		PlayerLoop.RunFor(4f);
		Device.Swing(667f, 375f);
		// At most 30 pitches, stopping once three home runs are counted.
		for (int i = 0; i < 30 && BallBase.Instance.HRCount < 3; i++)
		{
			// The bat is dragged from the strike zone's middle to where the pitch crosses the plate (some 500 to 600 pixels a metre).
			BallBase ball = BallBase.Instance;
			RunUntil(() => ball.PitchState == BallBase.ePitchState.Windup && !ball.Swung, 20f);
			Vector3 cross = GameManagerBase.Instance.GetPath().nodes[2];
			// Example: a pitch crossing at x 0.1 and height 1.0 is swung at (727, 475), since 667
			// + 0.1 × 600 = 727 and 375 + (1.0 − 0.8) × 500 = 475. A crossing at height 0.8 maps
			// to the centre row.
			ball = GameTests.SwingAt(667f + cross.x * 600f, 375f + (cross.y - 0.8f) * 500f, 0f);
			// A pitch is over when the ball returns to idle, and the third home run ends the wait
			// early.
			RunUntil(() => ball.PitchState == BallBase.ePitchState.Idle || ball.HRCount == 3, 15f);
		}
		RunUntil(() => ScreenManager.GetCurrentScreenName() == "MainMenu", 60f);
		Step(Inventory.TutorialState.FirstGame);
		Press<MainMenu>("OnArcadeClicked");
		Press<ModalPopup>("OnOKClicked");
		Press<PlayerSelectState>("PlayClick");
		RunUntil(() => ModalTutorials.self != null && ModalTutorials.self.activeInHierarchy, 30f);
		Press<ModalTutorials>("OnContinueClicked");
		RunUntil(() => ScreenManager.GetCurrentScreenName() == "PostGameArcade", 200f);
		Press<PostGameArcade>("OnNextClicked");
		// Two result pages follow. While they show, the currency bar must not take a STATS press.
		for (int page = 0; page < 2; page++)
		{
			RunUntil(() => GameObject.Find("ResultScreen/ContinueButton") != null, 30f);
			Assert.False(Buttons.Press(Live<CurrencyBar>(), "OnStatsClicked"));
			Press<ResultScreen>("OnContinueButtonClick");
		}
		Step(Inventory.TutorialState.Account);
		// After the results the currency bar's STATS opens the stats again.
		Press<CurrencyBar>("OnStatsClicked");
		Assert.True(ScreenManager.GetLoadedScreen("LeftDropDown").IsShowing);
		Press<CurrencyBar>("OnStatsClicked");
		// After the second STATS press, the tutorial must read Complete in both the flow and the
		// user's stage, with a Tutorial Complete pack unread in the inbox.
		Assert.Equal(Inventory.TutorialState.Complete, OnboardingFlowManager.Instance.TutorialState);
		Assert.Equal(OnboardingManager.eStage.Complete, DatabaseManager.ActiveUser.OnboardingState);
		Assert.Contains(InboxManager.Instance.UnreadMessages(), m => m.packs.Contains("Tutorial Complete"));

		Press<Account>("OnBackClicked");
		PlayerLoop.RunFor(1f);
		// Leaving the account screen after completion brings up the daily reward popup.
		Assert.NotNull(Live<DailyRewardPopup>());
	}

	// The step's popup is up (and OK goes on with it) once the flow is in the state.
	private static void Step(Inventory.TutorialState state)
	{
		// A second of frames lets the popup for the new state appear before the state is checked.
		PlayerLoop.RunFor(1f);
		Assert.Equal(state, OnboardingFlowManager.Instance.TutorialState);
		Press<OnboardingPopup>("OkClick");
	}

	[Fact]
	public void AReturningPlayerGetsTheDaysRewardThenAnInterstitialWhoseButtonOpensItsScreenAndNoneAgainSoon()
	{
		LaunchPastOnboarding();
		// The day's reward comes first. Only after its OK does an interstitial appear, and tapping
		// it opens the store and dismisses it.
		RunUntil(() => Live<DailyRewardPopup>() != null, 5f);
		Press<DailyRewardPopup>("OnOKClicked");
		RunUntil(() => Live<Interstitial>() != null, 5f);
		Press<Interstitial>("OnInterstitialClicked");
		Assert.Equal("Store", ScreenManager.GetCurrentScreenName());
		Assert.Null(Live<Interstitial>());

		// A relaunch right after shows neither the reward nor the interstitial again.
		Launch();
		PlayerLoop.RunFor(2f);
		Assert.Null(Live<DailyRewardPopup>());
		Assert.Null(Live<Interstitial>());
	}

	[Fact]
	public void TheNewsFeedListsTheUsersRecordsNewestFirst()
	{
		LaunchPastOnboarding(user =>
		{
			// Records set before the launch: an authentic record reads as Derby in the feed and an
			// arcade one as Arcade. The record from three hours ago must be listed before the one
			// from two days ago.
			user.VerifyNewRecord(StatsTracker.eStatType.HRTotal, true, true, 9, System.DateTime.Now.AddDays(-2));
			user.VerifyNewRecord(StatsTracker.eStatType.LongestHR, false, true, 452, System.DateTime.Now.AddHours(-3));
		});
		Press<MainMenu>("OnNewsClicked");

		string[] news = Live<NewsFeed>().GetComponentsInChildren<NewsFeedText>().Select(n => n.transform.Find("Count").GetComponent<UILabel>().text + " " +
			n.transform.Find("When").GetComponent<UILabel>().text + ": " + n.transform.Find("Body").GetComponent<UILabel>().text).ToArray();
		Assert.Equal(new[] { "3 HOURS AGO: Arcade Single Player Record for Longest Home Run : 452 ft", "2 DAYS AGO: Derby Single Player Record for Home Run Total : 9" }, news);
	}
}
