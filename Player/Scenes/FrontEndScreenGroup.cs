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

	private static void FrontEndScreenGroup()
	{
		MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();
		Button(menu, "PlayButton", "OnPlayClicked", "PLAY");
		Button(menu, "SeasonPassButton", "OnSeasonPassClicked", "SEASON PASS");
		Button(menu, "NewsButton", "OnNewsClicked", "NEWS");
		Button(menu, "RankingButton", "OnRankingClicked", "RANKING");
		Button(menu, "OptionsButton", "OnOptionsClicked", "OPTIONS");
		Button(menu, "TutorialButton", "OnTutorialClicked", "TUTORIAL");
		Button(menu, "AccountButton", "OnAccountClicked", "ACCOUNT");

		Account account = new GameObject("Account").AddComponent<Account>();
		Button(account, "LoginButton", "OnLoginClicked", "SIGN IN");
		Button(account, "NicknameButton", "OnNicknameClicked", "NICKNAME");
		Button(account, "PromoCodeButton", "OnPromoCodeClicked", "PROMO CODE");
		Button(account, "BackButton", "OnBackClicked", "BACK");

		foreach (string name in new[] { "Inventory", "Objectives", "SeasonPassScreen", "Inbox", "NewsFeed",
			"Options", "Ranking", "Login", "EnterNickname", "TutorialMode", "PregameUI", "JoinGameScreen", "LookingForOpponentScreen",
			"TournamentScreen" })
			AddScreen(name, name);
		BuildStoreScreens("FrontEndScreenGroup");
		foreach (string name in new[] { "Credits", "SelectGameMode", "YearSelect", "MPGameList", "ModeScreen", "MPScorecard2015" })
			AddScreen(name, "ScreenBaseTemplate");
		BuildGameScreens("FrontEndScreenGroup");
		BuildProgressScreens("FrontEndScreenGroup");
		BuildSeasonPassScreens("FrontEndScreenGroup");
		BuildNewsScreens("FrontEndScreenGroup");
	}
}
