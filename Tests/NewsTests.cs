using System;
using System.IO;
using System.Linq;
using ObjectPersistence;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class NewsTests : IDisposable
{
	private readonly string dataPath = Path.Combine(Path.GetTempPath(), "hrd-news-tests-" + Guid.NewGuid().ToString("N"));
	private readonly string previousPath = Environment.GetEnvironmentVariable("HRD_DATA_PATH");

	public NewsTests()
	{
		Environment.SetEnvironmentVariable("HRD_DATA_PATH", dataPath);
		Scenes.Register();
	}

	public void Dispose()
	{
		Clear();
		Environment.SetEnvironmentVariable("HRD_DATA_PATH", previousPath);
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}

	private static void Clear()
	{
		SceneManager.RegisterScene("NewsTestsEmpty", () => { });
		SceneManager.Build("NewsTestsEmpty", LoadSceneMode.Single);
		foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (root != null && root.parent == null) UnityEngine.Object.DestroyImmediate(root.gameObject);
	}

	// A launch as the player makes it: the splash, the device check, the master scene and the front end, until the splash's buttons.
	private static void Launch()
	{
		Clear();
		SceneManager.Build("Loader", LoadSceneMode.Single);
		for (int i = 0; i < 600 && ScreenManager.GetLoadedScreen("MainMenu") == null; i++)
			PlayerLoop.RunFrame();
		PlayerLoop.RunFor(1f);
	}

	private static T Live<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(c => c.gameObject.activeInHierarchy);
	}

	private static void Press<T>(string method) where T : Component
	{
		Assert.True(Buttons.Press(Live<T>(), method), typeof(T).Name + "." + method);
		PlayerLoop.RunFor(0.5f);
	}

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
}
