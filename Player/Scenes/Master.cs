// Master: the scene that stays through the session - the database, the screen manager, the splash and loading
// content, the backdrop, the bars and persistent screens, and the screens every group needs (Hud, PauseMenu, LoadingScreen).
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The player model overlay (Player/Scenes/ModelOverlay.cs): the front end's player model and its preview panel.</summary>
	static partial void BuildPlayerModelOverlay();

	private static void Master()
	{
		Database();
		ScreenManager manager = new GameObject("ScreenManager").AddComponent<ScreenManager>();
		new GameObject("AudioManager").AddComponent<AudioManager>();
		new GameObject("Background").AddComponent<Background>();
		Component splash = AddObject("SplashScreenContent", "SplashScreenContent");
		if (splash != null)
		{
			manager.SplashScreen = splash.gameObject;
			UITexture players = Set(splash, "m_players", Child(splash.gameObject, "Players").AddComponent<UITexture>());
			players.gameObject.AddComponent<UIStretch>();
			players.gameObject.AddComponent<UIAnchor>();
		}
		Component loading = AddObject("LoadingScreenContent", "LoadingScreenContent");
		if (loading != null) { manager.LoadingScreenObject = loading.gameObject; loading.gameObject.SetActive(false); }

		CurrencyBar bar = new GameObject("CurrencyBar").AddComponent<CurrencyBar>();
		bar.coinsLabel = Label(bar.gameObject, "Coins/Label", "");
		bar.bucksLabel = Label(bar.gameObject, "Bucks/Label", "");
		bar.ticketsLabel = Label(bar.gameObject, "Tickets/Label", "");
		bar.statsButton = Button(bar, "StatsButton", "OnStatsClicked", "STATS");

		BuildNavBar();
		BottomNav nav = new GameObject("BottomNav").AddComponent<BottomNav>();
		nav.buttons = new[] { NavButton(nav, "MainMenu", "OnHomeClicked", "HOME"), NavButton(nav, "PlayerHub", "OnPlayerHubClicked", "PLAYERS"),
			NavButton(nav, "Store", "OnStoreClicked", "STORE"), NavButton(nav, "Objectives", "OnObjectivesClicked", "OBJECTIVES"),
			NavButton(nav, "Inbox", "OnInboxClicked", "INBOX") };
		foreach (string name in new[] { "LeftDropDown", "CurrencyStore", "PopupDraggableContent", "ModalTutorials", "LoadingScreen", "Hud", "PauseMenu" })
			AddScreen(name, name);
		BuildGameScreens("Master");
		BuildStoreScreens("Master");
		BuildPlayerModelOverlay();
	}

	private static BottomNav.NavButton NavButton(BottomNav nav, string screen, string method, string text)
	{
		UIButton button = Button(nav, screen + "Button", method, text);
		return new BottomNav.NavButton { screenName = screen, highlight = Child(button.gameObject, "Highlight"),
			notification = Child(button.gameObject, "Notification"), arrow = Child(button.gameObject, "Arrow") };
	}

	private static NavBar BuildNavBar()
	{
		NavBar bar = new GameObject("NavBar").AddComponent<NavBar>();
		Set(bar, "backButton", Button(bar, "Back/BackButton", "OnBackClicked", null).gameObject);
		Set(bar, "backLabel", Label(bar.gameObject, "Back/BackButton/Label", ""));
		Set(bar, "forwardButton", Button(bar, "Forward/ForwardButton", "OnForwardClicked", null).gameObject);
		Set(bar, "forwardLabel", Label(bar.gameObject, "Forward/ForwardButton/Label", ""));
		Set(bar, "optionButton", Button(bar, "OptionButton", "OnOptionClicked", null).gameObject);
		GameObject play = Button(bar, "PlayButton", "OnForwardClicked", "PLAY").gameObject;
		play.AddComponent<TweenScale>();
		play.AddComponent<TweenPosition>();
		Set(bar, "playButton", play);
		foreach (string sprite in new[] { "backIcon", "forwardIcon", "optionIcon", "backDivider", "forwardDivider", "forwardArrow", "backArrow" })
			Set(bar, sprite, Child(bar.gameObject, sprite).AddComponent<UISprite>());
		return bar;
	}
}
