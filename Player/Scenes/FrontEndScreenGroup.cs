// FrontEndScreenGroup: the front end's screens, one root object each, named as the code shows them.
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
		Button(menu, "SeasonPassButton", "OnSeasonPassClicked", "SEASON PASS");
		Button(menu, "NewsButton", "OnNewsClicked", "NEWS");
		Button(menu, "RankingButton", "OnRankingClicked", "RANKING");
		Button(menu, "OptionsButton", "OnOptionsClicked", "OPTIONS");
		Button(menu, "TutorialButton", "OnTutorialClicked", "TUTORIAL");
		Button(menu, "AccountButton", "OnAccountClicked", "ACCOUNT");
		Button(menu, "FreePackButton", "OnFreePackClicked", "FREE PACK");

		Account account = new GameObject("Account").AddComponent<Account>();
		Button(account, "LoginButton", "OnLoginClicked", "SIGN IN");
		Button(account, "NicknameButton", "OnNicknameClicked", "NICKNAME");
		Button(account, "PromoCodeButton", "OnPromoCodeClicked", "PROMO CODE");
		Button(account, "BackButton", "OnBackClicked", "BACK");

		foreach (string name in new[] { "Inventory", "Objectives", "SeasonPassScreen", "Inbox", "NewsFeed",
			"Ranking", "Login", "EnterNickname", "TutorialMode", "PregameUI", "JoinGameScreen", "LookingForOpponentScreen",
			"TournamentScreen" })
			AddScreen(name, name);
		OptionsScreen(AddScreen("Options", "Options"));
		BuildStoreScreens("FrontEndScreenGroup");
		foreach (string name in new[] { "Credits", "SelectGameMode", "YearSelect", "MPGameList", "ModeScreen", "MPScorecard2015" })
			AddScreen(name, "ScreenBaseTemplate");
		BuildGameScreens("FrontEndScreenGroup");
		BuildProgressScreens("FrontEndScreenGroup");
		BuildSeasonPassScreens("FrontEndScreenGroup");
		BuildNewsScreens("FrontEndScreenGroup");
		BuildNetScreens("FrontEndScreenGroup");
	}

	/// <summary>The options screen's switches (a knob the player drags; its release sends OnButtonRelease), version label and buttons.</summary>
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
}
