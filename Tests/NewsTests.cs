using System.Linq;
using ObjectPersistence;
using UnityEngine;
using Xunit;

public class NewsTests : GameTestBase
{
	[Fact]
	public void AnInboxGiftIsOpenedFromTheListAndCollectedIntoTheUsersUnopenedPacksOnce()
	{
		Launch();
		InboxManager.Instance.AddPackMessage("Silver", "A GIFT", "A silver pack for you.");
		ScreenManager.ShowScreen("Inbox", false);
		PlayerLoop.RunFor(1f);
		Assert.Equal("1", Live<Inbox>().transform.Find("List/UnreadCount").GetComponent<UILabel>().text);
		Assert.Equal("A GIFT", Live<InboxMessageView>().transform.Find("Title").GetComponent<UILabel>().text);

		Press<InboxMessageView>("FireActionButtonClick");
		InboxMessagePack detail = Live<InboxMessagePack>();
		Assert.Equal("A silver pack for you.", detail.transform.Find("Message").GetComponent<UILabel>().text);
		Assert.True(detail.transform.Find("ClaimButton").gameObject.activeSelf);

		Press<InboxMessagePack>("ClickClaim");
		Assert.Single(CardPackManager.Instance.UnopenedPacksToXml().Elements());
		Assert.False(detail.transform.Find("ClaimButton").gameObject.activeSelf);
		Assert.True(detail.transform.Find("Claimed").gameObject.activeSelf);
		InboxMessage message = InboxManager.Instance.ReadMessages().Single();
		Assert.True(message.collected);

		Assert.False(InboxManager.Instance.TryCollectPackReward(message));
		Assert.Single(CardPackManager.Instance.UnopenedPacksToXml().Elements());

		DatabaseManager.UserDb.SaveList();
		Launch();
		Assert.Single(CardPackManager.Instance.UnopenedPacksToXml().Elements());
		Assert.True(InboxManager.Instance.ReadMessages().Single(m => m.title == "A GIFT").collected);
	}

	[Fact]
	public void ANewUsersOnboardingStageAdvancesIsSavedAndOnceCompleteTheNextLaunchSkipsIt()
	{
		Launch();
		Assert.Equal(OnboardingManager.eStage.Start, DatabaseManager.ActiveUser.OnboardingState);
		Assert.True(OnboardingFlowManager.Instance.IsInTutorialMode);
		Assert.NotNull(Live<SplashScreenContent>());

		Press<SplashScreenContent>("OnAdvanceClicked");
		Assert.Equal("MainMenu", ScreenManager.GetCurrentScreenName());
		OnboardingFlowManager.Instance.InitMainMenuOnboard();
		PlayerLoop.RunFrame();
		Press<OnboardingPopup>("OkClick");
		Assert.Equal(Inventory.TutorialState.Pack, OnboardingFlowManager.Instance.TutorialState);
		Assert.True(MainMenu.Instance.packArrow.activeSelf);

		OnboardingFlowManager.Instance.FirstPackComplete();
		PlayerLoop.RunFrame();
		Press<OnboardingPopup>("OkClick");
		Assert.False(MainMenu.Instance.packArrow.activeSelf);
		Launch();
		Assert.Equal(OnboardingManager.eStage.Inventory, DatabaseManager.ActiveUser.OnboardingState);
		Assert.Equal(Inventory.TutorialState.PlayerSelectable, DatabaseManager.ActiveUser.InventoryTutorialState);
		Assert.Equal("RESUME TUTORIAL", Live<SplashScreenContent>().GetComponentsInChildren<UILabel>().First(l => l.text.Contains("TUTORIAL")).text);

		Press<SplashScreenContent>("OnAdvanceClicked");
		DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.FirstGame;
		OnboardingFlowManager.Instance.GameComplete();
		OnboardingFlowManager.Instance.ShowAccount();
		PlayerLoop.RunFrame();
		Press<OnboardingPopup>("OkClick");
		Assert.Equal(OnboardingManager.eStage.Complete, DatabaseManager.ActiveUser.OnboardingState);
		Assert.Contains(InboxManager.Instance.UnreadMessages(), m => m.packs.Contains("Tutorial Complete"));

		Launch();
		Assert.Equal(OnboardingManager.eStage.Complete, DatabaseManager.ActiveUser.OnboardingState);
		Assert.False(OnboardingFlowManager.Instance.IsInTutorialMode);
		Assert.Equal("MainMenu", ScreenManager.GetCurrentScreenName());
	}

	[Fact]
	public void TheNewsFeedListsTheUsersRecordsNewestFirst()
	{
		Launch();
		User user = DatabaseManager.ActiveUser;
		user.OnboardingState = OnboardingManager.eStage.Complete;
		user.VerifyNewRecord(StatsTracker.eStatType.HRTotal, true, true, 9, System.DateTime.Now.AddDays(-2));
		user.VerifyNewRecord(StatsTracker.eStatType.LongestHR, false, true, 452, System.DateTime.Now.AddHours(-3));
		DatabaseManager.UserDb.SaveList();
		Launch();
		Press<MainMenu>("OnNewsClicked");

		string[] news = Live<NewsFeed>().GetComponentsInChildren<NewsFeedText>().Select(n => n.transform.Find("Count").GetComponent<UILabel>().text + " " +
			n.transform.Find("When").GetComponent<UILabel>().text + ": " + n.transform.Find("Body").GetComponent<UILabel>().text).ToArray();
		Assert.Equal(new[] { "3 HOURS AGO: Arcade Single Player Record for Longest Home Run : 452 ft", "2 DAYS AGO: Derby Single Player Record for Home Run Total : 9" }, news);
	}
}
