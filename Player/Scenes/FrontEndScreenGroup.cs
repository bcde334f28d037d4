// FrontEndScreenGroup: the front end's screens, one root object each, named as the code shows them, and its bottom
// bar (it goes with the front end when a game loads).
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The game's screens (Player/Scenes/GameScreens.cs): the Hud, pause menu, tutorials, board and results.</summary>
	static partial void BuildGameScreens(string scene);
	/// <summary>The store's screens (Player/Scenes/StoreScreens.cs): the market, player hub, item select, player collection.</summary>
	static partial void BuildStoreScreens(string scene);
	/// <summary>The progression screens' insides (Player/Scenes/ProgressScreens.cs): objectives and the results' objective notification.</summary>
	static partial void BuildProgressScreens(string scene);
	/// <summary>The season pass screen's insides (Player/Scenes/SeasonPassScreens.cs): milestone path and pass popup.</summary>
	static partial void BuildSeasonPassScreens(string scene);
	/// <summary>The news area's objects (Player/Scenes/NewsScreens.cs): the inbox, the news feed, the interstitial manager.</summary>
	static partial void BuildNewsScreens(string scene);
	/// <summary>The network area's screens (Player/Scenes/NetScreens.cs): promo code, ranking, tournament, head to head.</summary>
	static partial void BuildNetScreens(string scene);

	private static void FrontEndScreenGroup()
	{
		MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();
		Button(menu, "PlayButton", "OnPlayClicked", "PLAY");
		Button(menu, "ArcadeButton", "OnArcadeClicked", "ARCADE");
		SeasonPassHomeButton(menu, Button(menu, "SeasonPassButton", "OnSeasonPassClicked", "SEASON PASS"));
		Button(menu, "NewsButton", "OnNewsClicked", "NEWS");
		Button(menu, "RankingButton", "OnRankingClicked", "RANKING");
		Button(menu, "OptionsButton", "OnOptionsClicked", "OPTIONS");
		Button(menu, "AccountButton", "OnAccountClicked", "ACCOUNT");
		Button(menu, "FreePackButton", "OnFreePackClicked", "FREE PACK");
		PackSlots(menu);

		BottomNav nav = new GameObject("BottomNav").AddComponent<BottomNav>();
		nav.buttons = new[] { NavButton(nav, "MainMenu", "OnHomeClicked", "HOME"), NavButton(nav, "PlayerHub", "OnPlayerHubClicked", "PLAYERS"),
			NavButton(nav, "Store", "OnStoreClicked", "STORE"), NavButton(nav, "Objectives", "OnObjectivesClicked", "OBJECTIVES"),
			NavButton(nav, "Inbox", "OnInboxClicked", "INBOX") };

		Account account = new GameObject("Account").AddComponent<Account>();
		Button(account, "LoginButton", "OnLoginClicked", "SIGN IN");
		Button(account, "NicknameButton", "OnNicknameClicked", "NICKNAME");
		Button(account, "PromoCodeButton", "OnPromoCodeClicked", "PROMO CODE");
		Button(account, "BackButton", "OnBackClicked", "BACK");

		foreach (string name in new[] { "Inventory", "Objectives", "SeasonPassScreen", "Inbox", "NewsFeed",
			"Ranking", "PregameUI", "JoinGameScreen", "LookingForOpponentScreen",
			"TournamentScreen" })
			AddScreen(name, name);
		OptionsScreen(AddScreen("Options", "Options"));
		LoginScreen(new GameObject("Login").AddComponent<Login>());
		NicknameScreen(new GameObject("EnterNickname").AddComponent<EnterNickname>());
		BuildStoreScreens("FrontEndScreenGroup");
		foreach (string name in new[] { "SelectGameMode", "YearSelect", "MPGameList", "ModeScreen", "MPScorecard2015" })
			AddScreen(name, "ScreenBaseTemplate");
		CreditsScreen(AddScreen("Credits", "ScreenBaseTemplate"));
		BuildGameScreens("FrontEndScreenGroup");
		BuildProgressScreens("FrontEndScreenGroup");
		BuildSeasonPassScreens("FrontEndScreenGroup");
		BuildNewsScreens("FrontEndScreenGroup");
		BuildNetScreens("FrontEndScreenGroup");
		WireHandlers("FrontEndScreenGroup");
	}

	/// <summary>The options screen's switches (a knob the player drags sideways; its release sends OnButtonRelease), version label and buttons.</summary>
	private static void OptionsScreen(Component options)
	{
		if (options == null) return;
		foreach (string name in new[] { "Facebook", "CYVERAAccount", "Controls", "Music", "SFX" })
		{
			Option option = Set(options, "m_option" + name, Child(options.gameObject, name).AddComponent<Option>());
			option.m_button = Child(option.gameObject, "Knob");
			option.m_button.AddComponent<BoxCollider>();
			UIButtonMessage release = option.m_button.AddComponent<UIButtonMessage>();
			release.target = option.gameObject;
			release.functionName = "OnButtonRelease";
			release.trigger = UIButtonMessage.Trigger.OnRelease;
			UIDragObject drag = option.m_button.AddComponent<UIDragObject>();
			drag.target = option.m_button.transform;
			drag.dragMovement = Vector3.right;
			option.m_buttonDot = Child(option.m_button, "Dot").AddComponent<UISprite>();
			option.m_buttonOnLabel = Label(option.gameObject, "On", "ON");
			option.m_buttonOffLabel = Label(option.gameObject, "Off", "OFF");
		}
		Set(options, "m_versionLabel", Label(options.gameObject, "Version", ""));
		Set(options, "m_creditsButton", Button(options, "CreditsButton", "OnCreditsClicked", "CREDITS").gameObject);
		Set(options, "m_restoreButton", Button(options, "RestoreButton", "OnRetrievePurchasesClicked", "RESTORE PURCHASES").gameObject);
		Set(options, "m_tutorialButton", Button(options, "TutorialButton", "OnTutorialClicked", "TUTORIAL").gameObject);
		Button(options, "BackButton", "OnBackClicked", "BACK");
	}

	/// <summary>The sign-in screen: its email and password fields (each lights up when touched) and its buttons.</summary>
	private static void LoginScreen(Login login)
	{
		login.emailInput = InputField(login, "Email");
		login.passwordInput = InputField(login, "Password");
		foreach (UIInput input in new[] { login.emailInput, login.passwordInput })
		{
			LoginInput field = input.gameObject.AddComponent<LoginInput>();
			Set(field, "m_inputBacking", input.GetComponentInChildren<UISprite>());
			Set(field, "m_inputLabel", input.label);
			Set(field, "m_inputTabLabel", Label(input.gameObject, "Tab", input.name.ToUpper()));
			Set(field, "m_loginScreen", login);
		}
		Button(login, "LoginButton", "OnLoginClicked", "SIGN IN");
		Button(login, "BackButton", "OnBackClicked", "BACK");
	}

	/// <summary>The nickname screen: its field (lights up when touched) and the save button.</summary>
	private static void NicknameScreen(EnterNickname screen)
	{
		screen.nicknameInput = InputField(screen, "Nickname");
		NicknameInput field = screen.nicknameInput.gameObject.AddComponent<NicknameInput>();
		Set(field, "m_inputBacking", screen.nicknameInput.GetComponentInChildren<UISprite>());
		Set(field, "m_inputLabel", screen.nicknameInput.label);
		Set(field, "m_nicknameScreen", screen);
		Button(screen, "SaveButton", "OnSaveNicknameClicked", "SAVE");
	}

	private static UIInput InputField(Component screen, string name)
	{
		UIInput input = Child(screen.gameObject, name).AddComponent<UIInput>();
		input.gameObject.AddComponent<BoxCollider>();
		Child(input.gameObject, "Backing").AddComponent<UISprite>();
		input.label = Label(input.gameObject, "Label", "");
		return input;
	}
}
