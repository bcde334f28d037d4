// Master: the scene that stays through the session - the database, the screen manager, the splash and loading
// content, the backdrop, the bars and persistent screens, the screens every group needs (Hud, PauseMenu, LoadingScreen)
// and the uniform renderer (a jersey on a model before its camera: the player hub's jersey previews).
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The player model overlay (Player/Scenes/ModelOverlay.cs): the front end's player model and its preview panel.</summary>
	static partial void BuildPlayerModelOverlay();

	/// <summary>
	/// Database and ContentSystem run first. WireHandlers("Master") runs last because it finds
	/// PauseMenu and LeftDropDown through Newest, which takes the last object FindObjectsOfType
	/// returns and throws if there is none, so those screens must already exist.
	/// </summary>
	private static void Master()
	{
		Database();
		ContentSystem();
		ScreenManager manager = new GameObject("ScreenManager").AddComponent<ScreenManager>();
		new GameObject("AudioManager").AddComponent<AudioManager>();
		new GameObject("Background").AddComponent<Background>();
		AddObject("NotificationsManager", "NotificationsManager");
		Component splash = AddObject("SplashScreenContent", "SplashScreenContent");
		// AddObject can give null. In that case the splash wiring is skipped and ScreenManager
		// gets no splash screen here.
		if (splash != null)
		{
			manager.SplashScreen = splash.gameObject;
			UITexture players = Set(splash, "m_players", Child(splash.gameObject, "Players").AddComponent<UITexture>());
			players.gameObject.AddComponent<UIStretch>();
			players.gameObject.AddComponent<UIAnchor>();
			Set(splash, "onboardButtons", Child(splash.gameObject, "OnboardButtons").AddComponent<UIWidget>());
			// GetComponentInChildren returns the first UILabel found on the tutorial button or its
			// children, which is the label that Button gave it.
			Set(splash, "tutorialButtonText", Button(splash, "OnboardButtons/TutorialButton", "OnAdvanceClicked", "START TUTORIAL").GetComponentInChildren<UILabel>());
			Button(splash, "OnboardButtons/SignInButton", "SignInClicked", "SIGN IN");
			// The clear-data button is stored on the splash content and then hidden.
			Set(splash, "m_clearDataBtn", Button(splash, "ClearDataButton", "ClearData", "CLEAR DATA").gameObject).SetActive(false);
		}
		Component loading = AddObject("LoadingScreenContent", "LoadingScreenContent");
		// The loading content is handed to the manager and then deactivated, so it starts hidden.
		if (loading != null) { manager.LoadingScreenObject = loading.gameObject; loading.gameObject.SetActive(false); }

		CurrencyBar bar = new GameObject("CurrencyBar").AddComponent<CurrencyBar>();
		bar.coinsLabel = Label(bar.gameObject, "Coins/Label", "");
		bar.bucksLabel = Label(bar.gameObject, "Bucks/Label", "");
		bar.ticketsLabel = Label(bar.gameObject, "Tickets/Label", "");
		// Only coins and bucks get buttons. Tickets has a label only.
		bar.currencyButtons = new[] { Button(bar, "Coins", "OnCoinsClicked", null), Button(bar, "Bucks", "OnBucksClicked", null) };
		bar.backing = Button(bar, "Backing", "OnBackingClicked", null).gameObject;
		bar.statsButton = Button(bar, "StatsButton", "OnStatsClicked", "STATS");
		bar.playerStats = Child(bar.gameObject, "StatsButton/PlayerStats").AddComponent<PlayerStats>();
		Set(bar.playerStats, "m_playerName", Label(bar.playerStats.gameObject, "Name", ""));

		BuildNavBar();
		// AddScreen's result can be null, and LeftDropDownScreen returns at once in that case.
		LeftDropDownScreen(AddScreen("LeftDropDown", "LeftDropDown"));
		BuildRightDropDown();
		foreach (string name in new[] { "CurrencyStore", "PopupDraggableContent", "ModalTutorials", "LoadingScreen", "Hud", "PauseMenu" })
			AddScreen(name, name);
		BuildGameScreens("Master");
		BuildStoreScreens("Master");
		BuildPlayerModelOverlay();
		UniformRenderer uniforms = new GameObject("UniformRenderer").AddComponent<UniformRenderer>();
		// The uniform camera renders into a 256 by 256 RenderTexture with a 24-bit depth buffer
		// instead of the screen.
		Set(uniforms, "camera", Child(uniforms.gameObject, "Camera").AddComponent<Camera>()).targetTexture = new RenderTexture(256, 256, 24);
		GameObject model = Set(uniforms, "model", Child(uniforms.gameObject, "Model"));
		model.AddComponent<UniformComponent>();
		Skin(model, "AVG_Jersey", "RBI_jersey");
		WireHandlers("Master");
	}

	/// <summary>The right drop-down: its tab, and the leaderboards panel with a table and a row prefab for each mode.</summary>
	private static void BuildRightDropDown()
	{
		RightDropDown dropDown = new GameObject("RightDropDown").AddComponent<RightDropDown>();
		Button(dropDown, "Tab", "OnTabClicked", "LEADERBOARDS");
		GameObject panel = Set(dropDown, "panel", Child(dropDown.gameObject, "Panel"));
		// The help panel and the leaderboards are built as children of the same panel stored on
		// the drop-down.
		HelpPanel(panel);
		DropDownLeaderboards leaderboards = Child(panel, "Leaderboards").AddComponent<DropDownLeaderboards>();
		MainLeaderboardPanel main = Child(leaderboards.gameObject, "Main").AddComponent<MainLeaderboardPanel>();
		main.gameObject.AddComponent<TransitionTargets>();
		Set(main, "authenticButton", ModeButton(leaderboards.gameObject, main, "AuthenticButton", "ShowAuthenticLeaderboards", "AUTHENTIC"));
		// The handler name is resolved by name on MainLeaderboardPanel, so it must match that
		// method exactly as written, "ShowArcadeLeadboards".
		Set(main, "arcadeButton", ModeButton(leaderboards.gameObject, main, "ArcadeButton", "ShowArcadeLeadboards", "ARCADE"));
		Set(leaderboards, "m_authenticGrid", Child(main.gameObject, "AuthenticMultiplayerPanel").AddComponent<UIGrid>());
		Set(leaderboards, "m_arcadeGrid", Child(main.gameObject, "ArcadeMultiplayerPanel").AddComponent<UIGrid>());
		// Each row prefab is a child named from its type, for example "LeaderboardResultRowPrefab"
		// and "LeaderboardResultRowArcadePrefab".
		Set(leaderboards, "m_authenticRowPrefab", LeaderboardRow<LeaderboardResultRow>(leaderboards.gameObject));
		Set(leaderboards, "m_arcadeRowPrefab", LeaderboardRow<LeaderboardResultRowArcade>(leaderboards.gameObject));
	}

	/// <summary>A mode tab beside the panels that the main panel switches (its TransitionTargets are its children).</summary>
	private static MenuButtonType ModeButton(GameObject parent, MonoBehaviour handler, string path, string method, string text)
	{
		UIButton button = Child(parent, path).AddComponent<UIButton>();
		// NGUI's EventDelegate binds the handler by target and method name, so a misspelt name
		// only fails when the button is clicked.
		EventDelegate.Add(button.onClick, new EventDelegate(handler, method));
		Label(button.gameObject, "Label", text);
		// The BoxCollider lets NGUI's UICamera hit the button. It is added after Label, so the
		// label child already exists.
		button.gameObject.AddComponent<BoxCollider>();
		MenuButtonType type = button.gameObject.AddComponent<MenuButtonType>();
		type.label = button.GetComponentInChildren<UILabel>();
		return type;
	}

	private static T LeaderboardRow<T>(GameObject parent) where T : ILeaderboardResultRow
	{
		GameObject row = Child(parent, typeof(T).Name + "Prefab");
		// The row is deactivated before its component and labels are added, so the template never
		// shows. Both row types get the same six labels.
		row.SetActive(false);
		T component = row.AddComponent<T>();
		foreach (string field in new[] { "rankLabel", "usernameLabel", "winsLabel", "mostHrsLabel", "hrStreakLabel", "longestHrLabel" })
			Set(component, field, Label(row, field, ""));
		return component;
	}

	/// <summary>The left drop-down's tabs (stats, achievements, the platform's achievements) and its platform badge.</summary>
	private static void LeftDropDownScreen(Component dropDown)
	{
		if (dropDown == null) return;
		// Each tuple holds the field name, the handler and the label text. The platform tab has
		// null text, and its label is set up below.
		var tabs = new[] { ("m_statsButton", "OnStatsClicked", "STATS"), ("m_achievementsButton", "OnAchievementsClicked", "ACHIEVEMENTS"),
			("m_platformAchievementsButton", "OnPlatformAchievementsClicked", null) };
		var tabButtons = new TabButton[tabs.Length];
		for (int i = 0; i < tabs.Length; i++)
		{
			// Dropping "m_" gives each tab's path, for example "m_statsButton" becomes
			// "Tabs/statsButton". The platform icon below and the achievements count in
			// LeftDropDownPanels use these same paths.
			UIButton button = Set(dropDown, tabs[i].Item1, Button(dropDown, "Tabs/" + tabs[i].Item1.Substring(2), tabs[i].Item2, tabs[i].Item3));
			// tabButtons keeps the same order as tabs: stats, achievements, platform achievements.
			tabButtons[i] = button.gameObject.AddComponent<TabButton>();
		}
		Set(dropDown, "tabButtons", tabButtons);
		GameObject platform = Child(dropDown.gameObject, "Tabs/platformAchievementsButton");
		Set(dropDown, "m_platformAchievementsIcon", Child(platform, "Icon").AddComponent<UISprite>());
		Set(dropDown, "m_platformAchievementslabel", Label(platform, "Label", ""));
		// The cast throws InvalidCastException if AddScreen gave a component other than
		// LeftDropDown.
		LeftDropDownPanels((LeftDropDown)dropDown);
	}

	/// <summary>The left drop-down's panels: the career stats (a block a mode, its stat template under an inactive holder,
	/// the rating) and the achievements (a grid of rows, the new count on its tab; hidden until its tab is pressed).</summary>
	private static void LeftDropDownPanels(LeftDropDown dropDown)
	{
		// The chained assignment stores the Stats both in the drop-down's field and in the local
		// variable.
		Stats stats = dropDown.m_dropDownStats = Child(dropDown.gameObject, "Stats").AddComponent<Stats>();
		foreach (string field in new[] { "m_arcadeBlock", "m_authenticBlock" })
		{
			// Each block's child is named from its field without "m_", so "m_arcadeBlock" becomes
			// "arcadeBlock".
			StatsBlock block = Set(stats, field, Child(stats.gameObject, field.Substring(2)).AddComponent<StatsBlock>());
			Set(block, "blockTitle", Label(block.gameObject, "Title", ""));
			Set(block, "statsContainer", Child(block.gameObject, "Stats"));
			Set(block, "statsContainerBacking", Child(block.gameObject, "Backing"));
			Set(block, "modeIconPrefab", Child(block.gameObject, "ModeIcon").AddComponent<UISprite>());
			Set(block, "vsLabel", Label(block.gameObject, "Vs", ""));
			Set(block, "vsSprite", Child(block.gameObject, "VsIcon").AddComponent<UISprite>());
			GameObject prefabs = Child(block.gameObject, "Prefabs");
			// The Prefabs holder is deactivated before StatItem is added, so the stat template
			// stays hidden.
			prefabs.SetActive(false);
			StatItem item = Set(block, "statItemPrefab", Child(prefabs, "StatItem").AddComponent<StatItem>());
			item.statsName = Label(item.gameObject, "Name", "");
			item.statsValue = Label(item.gameObject, "Value", "");
		}
		Set(stats, "m_ratingLabel", Label(stats.gameObject, "Rating", ""));
		Achievements achievements = dropDown.m_dropDownAchievements = Child(dropDown.gameObject, "Achievements").AddComponent<Achievements>();
		Set(achievements, "m_grid", Child(achievements.gameObject, "Grid").AddComponent<UIGrid>());
		// The count label goes on the achievements tab that LeftDropDownScreen built, so this has
		// to run after the tab loop there.
		Set(achievements, "m_newCountLabel", Label(dropDown.gameObject, "Tabs/achievementsButton/NewCount", ""));
		achievements.gameObject.SetActive(false);
	}

	private static BottomNav.NavButton NavButton(BottomNav nav, string screen, string method, string text)
	{
		UIButton button = Button(nav, screen + "Button", method, text);
		return new BottomNav.NavButton { screenName = screen, highlight = Child(button.gameObject, "Highlight"),
			notification = Label(button.gameObject, "Notification", "NEW").gameObject, arrow = Child(button.gameObject, "Arrow") };
	}

	private static NavBar BuildNavBar()
	{
		NavBar bar = new GameObject("NavBar").AddComponent<NavBar>();
		// The back and forward buttons are stored as GameObjects, and each one's label sits under
		// it.
		Set(bar, "backButton", Button(bar, "Back/BackButton", "OnBackClicked", null).gameObject);
		Set(bar, "backLabel", Label(bar.gameObject, "Back/BackButton/Label", ""));
		Set(bar, "forwardButton", Button(bar, "Forward/ForwardButton", "OnForwardClicked", null).gameObject);
		Set(bar, "forwardLabel", Label(bar.gameObject, "Forward/ForwardButton/Label", ""));
		Set(bar, "optionButton", Button(bar, "OptionButton", "OnOptionClicked", null).gameObject);
		// The play button calls the same OnForwardClicked as the forward button, and it carries
		// scale and position tweens.
		GameObject play = Button(bar, "PlayButton", "OnForwardClicked", "PLAY").gameObject;
		play.AddComponent<TweenScale>();
		play.AddComponent<TweenPosition>();
		Set(bar, "playButton", play);
		// Each of the seven sprites is a child named exactly as its field.
		foreach (string sprite in new[] { "backIcon", "forwardIcon", "optionIcon", "backDivider", "forwardDivider", "forwardArrow", "backArrow" })
			Set(bar, sprite, Child(bar.gameObject, sprite).AddComponent<UISprite>());
		return bar;
	}
}
