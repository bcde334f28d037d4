/*
 * Drives the derby's gameplay, scoring, ranking, rewards and front-end flows through two test
 * classes that share GameTestBase's per-test data folder and empty world. GameTests builds the
 * Master scene and calls game code directly: StartGame sets up a single-player game, and SwingAt
 * times one swing against the next pitch. GameFlowTests installs fresh server objects and reaches
 * games by pressing the screens' buttons as a player would, reusing SwingAt for the batting.
 * Managers, the saved user and PlayerPrefs are static and outlive scene loads, so ResetSingletons
 * runs around each flow test, and the steps within a test depend on their order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ObjectPersistence;
using Sfs2X.Server;
using Sfs2X.Server.Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameTests : GameTestBase
{
	public GameTests()
	{
		SceneManager.Build("Master", LoadSceneMode.Single);
		int frames = 0;
		// The do loop runs one frame before its first check, and ++frames stops it after 300
		// frames in all; if the database or the tracker never comes up, the constructor still
		// returns without failing.
		do PlayerLoop.RunFrame(); while ((!DatabaseManager.IsReady() || StatsTracker.Instance == null) && ++frames < 300);
	}

	public override void Dispose()
	{
		base.Dispose();
		// Runs after base.Dispose has emptied the world and clears the static manager instances
		// that survive it, so the next test builds its own.
		GameFlowTests.ResetSingletons();
	}

	// A game as the loading screen starts it: MainScene, the mode's holder awake, the cameras set.
	private static void StartGame(eGameMode mode)
	{
		// The mode is set before anything loads because the holder activated below is the one for
		// this mode.
		GameMode.SetGameMode(mode);
		GameMode.SetPlayMode(ePlayMode.SinglePlayer);
		StatsTracker.Instance.Reset();
		// Loads the gameplay screen group in place of the current one as a coroutine on the screen
		// manager, then allows at most 2 seconds, taking the loaded RoundResults screen as the
		// sign that the group arrived.
		ScreenManager.Instance.StartCoroutine(ScreenManager.LoadScreenGroupAsync("GameplayScreenGroup", ScreenManager.LoadMode.Replace));
		RunUntil(() => ScreenManager.GetLoadedScreen("RoundResults") != null, 2f);
		// Additive, so Master and its managers stay loaded under the gameplay scene.
		SceneManager.Build("MainScene", LoadSceneMode.Additive);
		// Activating the mode's holder is what wakes that mode's objects; the first test reads
		// AuthenticAI.Instance only after this.
		GameObject.Find("/GameModes").GetComponent<GetGameObjectForMode>().GameObjectForMode().SetActive(true);
		Camera.main.GetComponent<MoveCamera>().InitCameras();
		// Path 0 pins every pitch to one path, so SwingAt's flight time and the fixed aim points
		// land the same way on each run.
		UnityEngine.Object.FindObjectOfType<Paths>().testPath = 0;
		PlayerLoop.RunFrame();
	}

	// Waits for the next pitch, lets the finger go the given seconds before the ball reaches the plate less the
	// swing's half second, and plays on until the swing has met the ball or missed it.
	internal static BallBase SwingAt(float x, float y, float early)
	{
		BallBase ball = BallBase.Instance;
		// Waits at most 20 seconds for a windup with no swing yet, which marks the start of a
		// fresh pitch; the ball captured above is what is polled here and below.
		RunUntil(() => ball.PitchState == BallBase.ePitchState.Windup && !ball.Swung, 20f);
		Vector3[] path = GameManagerBase.Instance.GetPath().nodes.ToArray();
		// Flight time is the two leg lengths of the path divided by PitchSpeed times 0.44704, the
		// miles-per-hour to metres-per-second factor. For example, legs of 10 and 8.44 at a speed
		// of 90 give 18.44 / 40.23, about 0.46 seconds.
		float flight = (Vector3.Distance(path[0], path[1]) + Vector3.Distance(path[1], path[2])) / (GameManagerBase.Instance.PitchSpeed * 0.44704f);
		// The wait is the windup plus the flight, less the swing's half second, less three frame
		// steps, less early. With a 1.5 second windup, 0.46 seconds of flight and an early of
		// 0.12, it waits about 1.34 seconds minus three frames; a larger early swings sooner and a
		// negative one swings later.
		PlayerLoop.RunFor(Pitcher.Instance.WindupTime + flight - 0.5f - 3 * PlayerLoop.FrameStep - early);
		Device.Swing(x, y);
		// Gives the swing up to 2 seconds to register before the ball is handed back for the
		// caller to inspect.
		RunUntil(() => ball.Swung, 2f);
		return ball;
	}

	[Fact]
	public void ARoundOfTheDerbyRunsThroughTheLoopAndEachSwingsTimingAndAimDecideItsOutcome()
	{
		// A fixed seed makes the game's UnityEngine.Random draws repeat, so the outcomes asserted
		// below hold from run to run.
		UnityEngine.Random.InitState(11);
		StartGame(eGameMode.Authentic);
		AuthenticAI derby = AuthenticAI.Instance;
		// Starts the next round and simulates the AI batters until SimulatePlayer returns true,
		// which brings the round to the human's turn; the loop has no cap of its own.
		derby.StartNextRound();
		bool simmed;
		while (!derby.SimulatePlayer(out simmed)) { }
		derby.StartHumanAtBat();
		// Showing the Hud makes its HomeRunHud distance label findable by path below, since
		// GameObject.Find sees only active objects.
		ScreenManager.ShowScreen("Hud", false);

		// On time at 667,375, the ball must reach the home-run collider and travel at least the
		// fence distance for its yaw.
		BallBase ball = SwingAt(667f, 375f, 0f);
		Assert.True(ball.HitHRCollider);
		float onTime = ball.Distance;
		Assert.True(onTime >= BallBase.FenceDistance(ball.Yaw));
		// Waiting for Idle lets the home run be counted, the Hud label filled and the spray chart
		// line drawn before they are read.
		RunUntil(() => ball.PitchState == BallBase.ePitchState.Idle, 15f);
		Assert.Equal(1, ball.HRCount);
		Assert.Equal(Hud.RoundDistance(onTime).ToString(), GameObject.Find("Hud/HomeRunHud/distanceFt").GetComponent<UILabel>().text.Trim());
		// Single also proves that exactly one spray line exists after one swing.
		Assert.Equal(SprayChartMesh.LineColor.HomeRun, UnityEngine.Object.FindObjectOfType<SprayChart>().sprayChartLines.Single().GetLineColor());

		// The same aim 0.12 seconds early still makes contact but falls short of the on-time hit,
		// with a yaw under -10.
		ball = SwingAt(667f, 375f, 0.12f);
		Assert.True(ball.Distance > 0f && ball.Distance < onTime);
		Assert.True(ball.Yaw < -10f);

		// Aiming higher on screen, at y 520, with on-time timing gives an out with zero distance.
		ball = SwingAt(667f, 520f, 0f);
		Assert.True(ball.BallOut);
		Assert.Equal(0f, ball.Distance);

		// Keeps making outs until the at-bat ends; only IsAtBat turning false stops the loop.
		while (GameManagerBase.Instance.IsAtBat)
			SwingAt(667f, 520f, 0f);
		RunUntil(() => ScreenManager.GetCurrentScreenName() == "RoundResults", 5f);
		Assert.Equal("RoundResults", ScreenManager.GetCurrentScreenName());
		// The human's row is found by the player id the saved user batted with, and its home runs
		// must match the ball's count.
		DerbyRound.PlayerInRound user = derby.GetCurrentRound().m_players.Find(p => p.m_player.Id == DatabaseManager.ActiveUser.PlayerUsed);
		Assert.Equal(ball.HRCount, user.m_homeRuns);
		// The round's outs equal OutsPerRound because the loop above ran until the at-bat ended.
		Assert.Equal(GameManagerBase.Instance.OutsPerRound, (int)StatsTracker.Instance.GetStat(StatsTracker.eStatType.RoundOuts));
	}

	[Fact]
	public void CareerStatsTakeEachGamesRunningTotalsOnceThoughEveryRoundAndTheEndReportThem()
	{
		User user = DatabaseManager.ActiveUser;
		// The career total is taken as a starting point, so only its rise is checked.
		float homeRuns = user.GetCareerStat(StatsTracker.eStatType.HRTotal, true);
		StartGame(eGameMode.Authentic);
		StatsTracker stats = StatsTracker.Instance;
		// The game's running total is 3 at the first round end and 5 at the second round end and
		// at the match end. The career must still rise by 5, not 3 + 5 + 5 = 13, so each report
		// may add only what is new.
		stats.IncrementStat(StatsTracker.eStatType.HRTotal, 3);
		stats.EndOfRound(true, true);
		stats.IncrementStat(StatsTracker.eStatType.HRTotal, 2);
		stats.EndOfRound(true, true);
		stats.SetStat(StatsTracker.eStatType.GamesPlayed, 1);
		stats.EndOfMatch(true, true);
		Assert.Equal(homeRuns + 5, user.GetCareerStat(StatsTracker.eStatType.HRTotal, true));
		Assert.Equal(1f, user.GetCareerStat(StatsTracker.eStatType.GamesPlayed, true));

		// Reset and a fresh MainScene build start another game; its 4 home runs at one round end
		// bring the rise to 5 + 4 = 9, so the earlier game's total is not added again.
		stats.Reset();
		SceneManager.Build("MainScene", LoadSceneMode.Additive);
		stats.IncrementStat(StatsTracker.eStatType.HRTotal, 4);
		stats.EndOfRound(true, true);
		Assert.Equal(homeRuns + 9, user.GetCareerStat(StatsTracker.eStatType.HRTotal, true));
	}

	[Fact]
	public void TheDerbyRanksByHomeRunsThenLongestThenTheUserThenBattingOrderKeepingLeaguesApartBeforeTheFinal()
	{
		// Three National League players take batting orders 0 to 2 and two American League players
		// take 3 and 4, in list order.
		List<Player> players = DatabaseManager.PlayerDb.GetPlayersByLeague(Team.eLeague.National).Take(3)
			.Concat(DatabaseManager.PlayerDb.GetPlayersByLeague(Team.eLeague.American).Take(2)).ToList();
		var round = new DerbyRound(players, 2);
		// By batting order: 0 has 4 home runs and a longest of 420, 1 has 6 and 410, 2 has 4 and
		// 420, 3 has 6 and 405, and 4 has 4 and 440.
		int[] homeRuns = { 4, 6, 4, 6, 4 };
		int[] longest = { 420, 410, 420, 405, 440 };
		for (int i = 0; i < players.Count; i++)
		{
			round.m_players[i].m_homeRuns = homeRuns[i];
			round.m_players[i].m_longestHR = longest[i];
		}
		// Player 2 becomes the user and ties player 0 on both home runs and longest, so the user
		// rule decides between them.
		DatabaseManager.ActiveUser.PlayerUsed = players[2].Id;

		// Outside the final, the ranking is per league, with National first here. Batter 1 leads
		// on six home runs, then 2 comes before 0 as the user in their tie, then American batter 3
		// on six comes before 4.
		List<DerbyRound.PlayerInRound> ranked = AuthenticAI.Rank(round, false);
		Assert.Equal(new[] { 1, 2, 0, 3, 4 }, ranked.Select(p => p.m_battingOrder));
		// The final ranks everyone together: the six-home-run batters 1 (410) and 3 (405) first,
		// then 4 on its 440, then the tied 2 and 0 with the user first.
		List<DerbyRound.PlayerInRound> final = AuthenticAI.Rank(round, true);
		Assert.Equal(new[] { 1, 3, 4, 2, 0 }, final.Select(p => p.m_battingOrder));

		// Two advance, one per league, each the top of its league in the per-league ranking:
		// batters 1 and 3.
		List<DerbyRound.PlayerInRound> advancing = AuthenticAI.Advancing(round, false);
		Assert.Equal(2, advancing.Count);
		Assert.Equal(new[] { Team.eLeague.National, Team.eLeague.American }, advancing.Select(p => p.m_player.Team.League));
		Assert.All(advancing, p => Assert.Equal(ranked.First(r => r.m_player.Team.League == p.m_player.Team.League), p));
	}

	[Fact]
	public void TheDerbysResultsTallyTheGameAwardTheirEarningsToTheSavedUserAndCountTheGameAndItsPlaceOnTheObjectives()
	{
		User user = DatabaseManager.ActiveUser;
		int coins = user.Coins, bucks = user.SeltaLor;
		StatsTracker stats = StatsTracker.Instance;
		// No game is played; the tracker's stats are set as if a single-player derby had ended in
		// first place.
		GameMode.SetGameMode(eGameMode.Authentic);
		GameMode.SetPlayMode(ePlayMode.SinglePlayer);
		stats.Reset();
		stats.SetStat(StatsTracker.eStatType.Placed, 1);
		stats.SetStat(StatsTracker.eStatType.HRTotal, 9);
		stats.SetStat(StatsTracker.eStatType.HRStreak, 4);
		stats.SetStat(StatsTracker.eStatType.LongestHR, 452);
		stats.SetStat(StatsTracker.eStatType.TotalDistance, 3800);
		RunUntil(() => ScreenManager.GetLoadedScreen("DerbyResults") != null, 5f);

		ScreenManager.ShowScreen("DerbyResults", false);
		// The payment runs over frames after the screen appears, so the test waits until either
		// currency moves, for at most 30 seconds.
		RunUntil(() => user.Coins != coins || user.SeltaLor != bucks, 30f);

		// This is the tuned reward for place 1. The combined coins and SeltaLor gained must exceed
		// its amount, so the game's stats earn on top of the place.
		TunableReward first = DatabaseManager.TunableDB.TunableData.DerbySPRewards.Find(r => r.Value == 1);
		Assert.True(user.Coins - coins + user.SeltaLor - bucks > first.Amount);
		// The finished game counts one toward daily_play_2, and placing first completes
		// series_derby_top3.
		Assert.Equal(1, ObjectivesManager.Instance.GetActiveDailyObjectives().Single(o => o.objectiveId == "daily_play_2").progress);
		Assert.True(ObjectivesManager.Instance.GetActiveSeriesObjectives().Single(o => o.objectiveId == "series_derby_top3").complete);
		int earned = user.Coins;
		// Re-reading the user database from the saved data shows the new balance was written, not
		// only held in memory.
		DatabaseManager.UserDb.Init(false);
		Assert.Equal(earned, DatabaseManager.ActiveUser.Coins);
	}

	[Fact]
	public void AFifthPlaceWhichHasNoRewardIsShownOnTheDerbysResultsWhichStillAwardTheirEarnings()
	{
		User user = DatabaseManager.ActiveUser;
		int coins = user.Coins;
		GameMode.SetGameMode(eGameMode.Authentic);
		GameMode.SetPlayMode(ePlayMode.SinglePlayer);
		StatsTracker.Instance.Reset();
		// Fifth place with 3 home runs; the assertion below puts the whole rise at 3 × 20 = 60
		// coins, leaving nothing for the place.
		StatsTracker.Instance.SetStat(StatsTracker.eStatType.Placed, 5);
		StatsTracker.Instance.SetStat(StatsTracker.eStatType.HRTotal, 3);
		RunUntil(() => ScreenManager.GetLoadedScreen("DerbyResults") != null, 5f);

		ScreenManager.ShowScreen("DerbyResults", false);
		RunUntil(() => user.Coins != coins, 30f);
		Assert.Equal(coins + 3 * 20, user.Coins);
		Assert.Equal("5th", GameObject.Find("DerbyResults/Scroll/Panel/Place/Result").GetComponent<UILabel>().text);
	}
}

// Games entered from the front end as the player enters them: a user past the onboarding, the game server stand-in.
public class GameFlowTests : GameTestBase
{
	private readonly GameServerStandIn server;

	public GameFlowTests()
	{
		// A new server object goes into SfsServerStandIn.Instance, and GameServerStandIn is
		// installed on it; the returned server is kept so tests can read the games and players it
		// recorded.
		SfsServerStandIn.Instance = new SfsServerStandIn();
		server = GameServerStandIn.Install(SfsServerStandIn.Instance);
		// Singletons from an earlier test are cleared before Master builds, so the managers it
		// brings start new.
		ResetSingletons();
		UnityEngine.Random.InitState(5);
		SceneManager.Build("Master", LoadSceneMode.Single);
		// Set right after the build and before any frame runs, so the user database starts with
		// the onboarding skipped.
		UnityEngine.Object.FindObjectOfType<UserDB>().SkipOnboarding = true;
		// Allows up to 15 seconds for the main menu to be both loaded and showing, which is where
		// these tests start.
		RunUntil(() => ScreenManager.GetLoadedScreen("MainMenu") != null && ScreenManager.GetLoadedScreen("MainMenu").IsShowing, 15f);
	}

	public override void Dispose()
	{
		base.Dispose();
		ResetSingletons();
	}

	// The game's plain singletons outlive the scenes: the head to head's (bound to the run's network object), the
	// achievements' (a game unlocks one), the stadium objectives' (read from the saved prefs) and the objectives' (a game moves
	// them) start and end each test empty.
	internal static void ResetSingletons()
	{
		// Each type's private static field named instance is set to null through reflection; for a
		// type without that field, GetField returns null and SetValue throws.
		foreach (Type single in new[] { typeof(MultiplayerManager), typeof(AchievementsManager), typeof(ArcadeObjectivesManager), typeof(ObjectivesManager) })
			single.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>
	/// Hides the base Press: it takes whichever component FindObjectOfType returns, active or not,
	/// and runs one frame instead of half a second, so each caller waits for its own condition.
	/// </summary>
	private static new void Press<T>(string method) where T : Component
	{
		Assert.True(Buttons.Press(UnityEngine.Object.FindObjectOfType<T>(), method), typeof(T).Name + "." + method);
		PlayerLoop.RunFrame();
	}

	private static int LoadedScenes(string name)
	{
		// Counts loaded scenes by name, so a scene loaded twice counts as 2.
		return Enumerable.Range(0, SceneManager.sceneCount).Count(i => SceneManager.GetSceneAt(i).name == name);
	}

	// The arcade's preview of the owned stadium, from the main menu: its easy objective's title.
	private static string ArcadeStadiumPreview()
	{
		Press<MainMenu>("OnArcadeClicked");
		RunUntil(() => UnityEngine.Object.FindObjectOfType<StadiumEntry>() != null, 2f);
		// Single throws unless exactly one stadium entry is labelled OWNED.
		StadiumEntry owned = UnityEngine.Object.FindObjectsOfType<StadiumEntry>().Single(e => e.transform.Find("infoLabel").GetComponent<UILabel>().text == "OWNED");
		Assert.True(Buttons.Press(owned, "StadiumEntryClick"));
		RunUntil(() => UnityEngine.Object.FindObjectOfType<StadiumPreviewState>() != null, 2f);
		return GameObject.Find("StadiumPreviewState/Easy/objectiveTitle").GetComponent<UILabel>().text;
	}

	// An arcade game played from that preview: the given home runs, the clock runs out, and the summary's NEXT brings the results.
	private static void PlayArcade(int homeRuns)
	{
		Press<StadiumPreviewState>("OnPlayButtonClick");
		RunUntil(() => ScreenManager.GetCurrentScreenName() == "ItemSelect", 3f);
		Press<ItemSelect>("OnSkipButtonClick");
		// The tutorial modal together with a loaded MainScene marks the game as ready to start,
		// within 20 seconds.
		RunUntil(() => UnityEngine.Object.FindObjectOfType<ModalTutorials>() != null && LoadedScenes("MainScene") > 0, 20f);
		Press<ModalTutorials>("OnContinueClicked");
		UnityEngine.Object.FindObjectOfType<Paths>().testPath = 0;
		// Swings one pitch at a time until the requested home runs are reached or the Timer runs
		// out; with 0, no swing is made and the clock simply expires.
		while (BallBase.Instance.HRCount < homeRuns && Timer.Instance.TimeLeft > 0f)
			GameTests.SwingAt(667f, 375f, 0f);
		// Allows up to 150 seconds for the clock to finish and the arcade summary to show.
		RunUntil(() => ScreenManager.GetCurrentScreenName() == "PostGameArcade", 150f);
		Press<PostGameArcade>("OnNextClicked");
		RunUntil(() => ScreenManager.GetCurrentScreenName() == "ResultScreen", 10f);
	}

	private static void ContinueWhenShown()
	{
		// GameObject.Find sees only active objects, so this waits up to 30 seconds for the button
		// to be shown before pressing it.
		RunUntil(() => GameObject.Find("ResultScreen/ContinueButton") != null, 30f);
		Press<ResultScreen>("OnContinueButtonClick");
	}

	[Fact]
	public void TheDerbyIsEnteredThroughThePregameStatesLoadingTheGameOnceForOneTicket()
	{
		User user = DatabaseManager.ActiveUser;
		int tickets = user.Tickets;
		Press<MainMenu>("OnPlayClicked");
		RunUntil(() => UnityEngine.Object.FindObjectOfType<StadiumEntry>() != null, 2f);
		StadiumEntry owned = UnityEngine.Object.FindObjectsOfType<StadiumEntry>().Single(e => e.transform.Find("infoLabel").GetComponent<UILabel>().text == "OWNED");
		Assert.True(Buttons.Press(owned, "StadiumEntryClick"));
		RunUntil(() => UnityEngine.Object.FindObjectOfType<StadiumPreviewState>() != null, 2f);
		Press<StadiumPreviewState>("OnPlayButtonClick");
		RunUntil(() => ScreenManager.GetCurrentScreenName() == "ItemSelect", 3f);
		Press<ItemSelect>("OnSkipButtonClick");
		RunUntil(() => UnityEngine.Object.FindObjectOfType<ModalTutorials>() != null && LoadedScenes("MainScene") > 0, 20f);
		Press<ModalTutorials>("OnContinueClicked");
		PlayerLoop.RunFor(5f);

		Assert.Equal("RoundResults", ScreenManager.GetCurrentScreenName());
		// Exactly one MainScene shows the game was loaded once, even though the flow passed
		// through several pregame states.
		Assert.Equal(1, LoadedScenes("MainScene"));
		Assert.Equal(tickets - 1, user.Tickets);
		Assert.False(ScreenManager.Instance.LoadingScreenObject.activeInHierarchy);
		Assert.Equal(eGameMode.Authentic, GameMode.GetGameMode());
		Assert.Equal(8, AuthenticAI.Instance.GetCurrentRound().m_players.Count);
	}

	// The next launch on the same save and server data.
	private static void Relaunch()
	{
		Clear();
		ResetSingletons();
		// Unlike the constructor, it sets no seed and no onboarding skip, so the earlier launch's
		// save is used as it stands.
		GameServerStandIn.Install(SfsServerStandIn.Instance = new SfsServerStandIn());
		SceneManager.Build("Master", LoadSceneMode.Single);
		RunUntil(() => ScreenManager.GetLoadedScreen("MainMenu") != null && ScreenManager.GetLoadedScreen("MainMenu").IsShowing, 15f);
		// Ends on the ranking tab after 3 seconds have run, where the tests read the tournament
		// button.
		Press<MainMenu>("OnRankingClicked");
		PlayerLoop.RunFor(3f);
	}

	[Fact]
	public void ATournamentPastItsEndDateInTheServersDataPaysItsTierOnceAndNotAgainAtTheNextLaunch()
	{
		PlayerPrefs.SetInt("PlayerLevelDistance", 5000);
		// The server file holds one player whose login is this device's identifier. It also holds
		// a tournament from eight days ago to yesterday, in round-trip UTC format, with that
		// player's entry of 3 home runs, so the tournament has ended at launch.
		System.IO.File.WriteAllText(System.IO.Path.Combine(dataPath, "GameServer.json"), "{ \"Players\": [ { \"Id\": 1, \"Login\": \"" + SystemInfo.deviceUniqueIdentifier
			+ "\" } ], \"Tournaments\": [ { \"Id\": 1, \"Start\": \"" + DateTime.UtcNow.AddDays(-8).ToString("o") + "\", \"End\": \"" + DateTime.UtcNow.AddDays(-1).ToString("o")
			+ "\", \"Entries\": [ { \"PlayerId\": 1, \"TotalHomeRuns\": 3 } ] } ] }");
		Relaunch();
		UILabel label = GameObject.Find("TournamentScreen/TournamentButton/buttonLabel").GetComponent<UILabel>();
		// A finished tournament with an unpaid entry shows the collect text, and pressing it opens
		// a pack popup as the payout.
		Assert.Equal(Localization.Localize("$Tournament_Button_Collect"), label.text);
		Press<TournamentButton>("OnButtonClick");
		PlayerLoop.RunFor(1f);
		Assert.NotNull(Live<PackOpenPopup>());

		// After a second launch on the same data, the button shows its plain text again, so the
		// tier is not offered twice.
		Relaunch();
		Assert.Equal(Localization.Localize("$Tournament_Button_Text"), GameObject.Find("TournamentScreen/TournamentButton/buttonLabel").GetComponent<UILabel>().text);
	}

	[Fact]
	public void FiveHomeRunsInAStadiumCompleteItsObjectiveWhichPaysOnTheResultsAndTheNextOneShows()
	{
		User user = DatabaseManager.ActiveUser;
		int coins = user.Coins;
		Assert.Equal("HIT 5 HOME RUNS", ArcadeStadiumPreview());
		PlayArcade(5);
		ObjectiveResultsRow easy = GameObject.Find("ResultScreen/Objectives/Easy").GetComponent<ObjectiveResultsRow>();
		Assert.Equal("Hit 5 home runs", easy.m_objective.DisplayDescription);
		// The row pays once it finishes processing, within 10 seconds: 50 coins for this
		// objective.
		RunUntil(() => easy.m_isProcessed, 10f);
		Assert.Equal(coins + 50, user.Coins);
		Assert.Equal("Hit 10 home runs", GameObject.Find("ResultScreen/Objectives/NextEasy/m_objectiveDescription").GetComponent<UILabel>().text);

		// Two continues take the results pages back to the main menu, where the preview now offers
		// the next objective.
		ContinueWhenShown();
		ContinueWhenShown();
		RunUntil(() => ScreenManager.GetCurrentScreenName() == "MainMenu", 5f);
		Assert.Equal("HIT 10 HOME RUNS", ArcadeStadiumPreview());
	}

	[Fact]
	public void AfterAnArcadeGameTheWatchedVideoOfDoubleRewardsPaysTheResultsCoinsAgain()
	{
		User user = DatabaseManager.ActiveUser;
		ArcadeStadiumPreview();
		PlayArcade(1);
		ContinueWhenShown();
		GameObject doubleRewards = UnityEngine.Object.FindObjectOfType<ResultScreen>().transform.Find("doubleRewardsButton").gameObject;
		// Waits for both the double-rewards button and the continue button before reading the
		// reward panel's total.
		RunUntil(() => doubleRewards.activeInHierarchy && GameObject.Find("ResultScreen/ContinueButton") != null, 30f);
		int paid = UnityEngine.Object.FindObjectOfType<ResultScreenRewardPanel>().TotalCoinReward;
		Assert.True(paid > 0);
		int coins = user.Coins;
		Press<ResultScreen>("OnDoubleRewardsClick");
		Assert.True(Buttons.Press(Live<ModalPopup>(), "OnOKClicked"));
		Assert.Equal(coins + paid, user.Coins);
	}

	[Fact]
	public void TheFirstGameEndsWithItsAchievementWhoseRewardIsPaidOnceAndSaved()
	{
		User user = DatabaseManager.ActiveUser;
		int coins = user.Coins;
		ArcadeStadiumPreview();
		// No swing is made; a game with no home runs still counts as the first one.
		PlayArcade(0);
		ContinueWhenShown();
		Func<ModalPopup> unlocked = () => UnityEngine.Object.FindObjectsOfType<ModalPopup>().FirstOrDefault(p => p.Title.StartsWith("Achievement"));
		RunUntil(() => unlocked() != null, 30f);
		Assert.Equal("Achievement Unlocked: Batter Up", unlocked().Title);
		Assert.Equal(coins + 100, user.Coins);
		Assert.True(Buttons.Press(unlocked(), "OnOKClicked"));
		PlayerLoop.RunFrame();
		// Checking again after OK must neither show the popup nor pay a second time.
		AchievementsManager.Instance.CheckNewAchievements(null);
		Assert.Null(unlocked());
		Assert.Equal(coins + 100, user.Coins);

		// Both the user and achievements databases are re-read from saved data: the coins stay,
		// and the achievement is marked collected.
		DatabaseManager.UserDb.Init(false);
		Assert.Equal(coins + 100, DatabaseManager.ActiveUser.Coins);
		AchievementsDB achievements = UnityEngine.Object.FindObjectOfType<AchievementsDB>();
		achievements.Init(false);
		Assert.True(achievements.GetAchievement("GamesPlayed_1").Collected);
	}

	[Fact]
	public void AHeadToHeadGameShowsBothScoresOnTheHudAndEndsOnTheResultScreenWhichAddsItsSeasonPointsOnceAndAgainAfterARelaunch()
	{
		PlayerPrefs.SetInt("PlayerLevelDistance", 1600);
		Press<MainMenu>("OnRankingClicked");
		PlayerLoop.RunFor(3f);
		Press<TournamentButton>("OnButtonClick");
		RunUntil(() => UnityEngine.Object.FindObjectOfType<PlayerSelectState>() != null, 2f);
		Press<PlayerSelectState>("PlayClick");
		RunUntil(() => ScreenManager.GetCurrentScreenName() == "Hud", 30f);
		Assert.Equal(eGameMode.HeadToHead, GameMode.GetGameMode());
		UnityEngine.Object.FindObjectOfType<Paths>().testPath = 0;

		BallBase ball = GameTests.SwingAt(667f, 375f, 0f);
		Assert.True(ball.HitHRCollider);
		// Sides[0] is the local player; the server must record the home run within 15 seconds, and
		// the Hud then shows 1.
		RunUntil(() => server.Games.Single().Sides[0].HrTotal == 1, 15f);
		Assert.Equal("1", GameObject.Find("Hud/ScoreBar/Player/hrTotalLabel").GetComponent<UILabel>().text);
		// The opponent scores on its own side; once it has, one more second lets the Hud catch up
		// with the server's figure.
		RunUntil(() => server.Games.Single().Sides[1].HrTotal > 0, 60f);
		PlayerLoop.RunFor(1f);
		Assert.Equal(server.Games.Single().Sides[1].HrTotal.ToString(), GameObject.Find("Hud/ScoreBar/Opponent/hrTotalLabel").GetComponent<UILabel>().text);
		int seconds = MultiplayerManager.Instance.ActiveGame.SecondsRemaining;
		// The clock label reads minutes and two-digit seconds, so 125 seconds remaining shows as
		// 2:05.
		Assert.Equal(seconds / 60 + ":" + (seconds % 60).ToString("00"), GameObject.Find("Hud/ScoreBar/gameClock/timeLabel").GetComponent<UILabel>().text);
		RunUntil(() => ScreenManager.GetCurrentScreenName() == "ResultScreen", 120f);
		PlayerLoop.RunFor(2f);

		GameServerStandIn.HeadToHeadGame played = server.Games.Single();
		HeadToHeadGame completed = MultiplayerManager.Instance.CompletedGame;
		Assert.Equal(ball.HRCount, played.Sides[0].HrTotal);
		Assert.True(played.Sides[0].Complete);
		Assert.Equal(played.Sides[0].Winner, completed.LocalPlayerVictory());
		Transform results = GameObject.Find("ResultScreen/Results").transform;
		Assert.Equal(ball.HRCount.ToString(), results.Find("localPlayerResults/hrTotalAmtLabel").GetComponent<UILabel>().text);
		Assert.Equal(played.Sides[1].HrTotal.ToString(), results.Find("opponentPlayerResults/hrTotalAmtLabel").GetComponent<UILabel>().text);
		// The opponent's Winner mark is shown exactly when the server recorded the opponent as the
		// winner.
		Assert.Equal(played.Sides[1].Winner, results.Find("opponentPlayerResults/Winner").gameObject.activeSelf);
		Assert.Equal(1f, DatabaseManager.ActiveUser.GetCareerStat(StatsTracker.eStatType.GamesPlayed, false));
		SeasonProgress season = DatabaseManager.ActiveUser.GetActiveSeasonProgress();
		Assert.Equal(ball.HRCount, season.totalProgress);

		GameObject next = GameObject.Find("ResultScreen/ContinueButton");
		Assert.True(next.activeSelf);
		Press<ResultScreen>("OnContinueButtonClick");
		// Continue moves to the rewards page, and the same button becomes active again when that
		// page is ready.
		RunUntil(() => next.activeSelf, 20f);
		int coins = DatabaseManager.ActiveUser.Coins;
		Press<ResultScreen>("OnDoubleRewardsClick");
		Assert.True(Buttons.Press(Live<ModalPopup>(), "OnOKClicked"));
		Assert.Equal(coins + UnityEngine.Object.FindObjectOfType<ResultScreenRewardPanel>().TotalCoinReward, DatabaseManager.ActiveUser.Coins);
		// Doubling paid the panel's total once, and a second press on double rewards returns
		// false.
		Assert.False(Buttons.Press(UnityEngine.Object.FindObjectOfType<ResultScreen>(), "OnDoubleRewardsClick"));
		Press<ResultScreen>("OnContinueButtonClick");
		PlayerLoop.RunFor(1f);
		Assert.Equal("MainMenu", ScreenManager.GetCurrentScreenName());
		// Showing ResultScreen again from the main menu must not add the season points a second
		// time.
		ScreenManager.ShowScreen("ResultScreen", false);
		PlayerLoop.RunFor(2f);
		Assert.Equal(ball.HRCount, season.totalProgress);

		// The leaderboards and the tournament rank the game's two players from the scores the server was sent.
		ScreenManager.ShowScreen("MainMenu", false);
		Press<RightDropDown>("OnTabClicked");
		PlayerLoop.RunFor(2f);
		// The winner comes first, and each leaderboard row reads its home runs and its wins, 1 for
		// the winner and 0 otherwise.
		var ranked = played.Sides.OrderByDescending(side => side.Winner).ToList();
		LeaderboardResultRow[] rows = GameObject.Find("RightDropDown").GetComponentsInChildren<LeaderboardResultRow>();
		Assert.Equal(ranked.Select(side => side.HrTotal + " " + (side.Winner ? 1 : 0)), rows.Select(row => row.mostHrsLabel.text + " " + row.winsLabel.text));
		Press<MainMenu>("OnRankingClicked");
		PlayerLoop.RunFor(2f);
		// The local player ranks 1st only with strictly more home runs; a tie gives 2nd.
		Assert.Equal(played.Sides[0].HrTotal > played.Sides[1].HrTotal ? "1st" : "2nd", GameObject.Find("TournamentScreen/TournamentButton/rankText").GetComponent<UILabel>().text);

		// The next launch's game is numbered after the last one, so its season points add too, with no error.
		int homeRuns = ball.HRCount;
		Relaunch();
		Press<TournamentButton>("OnButtonClick");
		RunUntil(() => UnityEngine.Object.FindObjectOfType<PlayerSelectState>() != null, 2f);
		Press<PlayerSelectState>("PlayClick");
		RunUntil(() => ScreenManager.GetCurrentScreenName() == "Hud", 30f);
		UnityEngine.Object.FindObjectOfType<Paths>().testPath = 0;
		ball = GameTests.SwingAt(667f, 375f, 0f);
		RunUntil(() => ScreenManager.GetCurrentScreenName() == "ResultScreen", 120f);
		PlayerLoop.RunFor(2f);
		// No popup with error text may appear, and the season total is the sum of both games' home
		// runs.
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<ModalPopup>(), popup => popup.Text.Contains("error"));
		Assert.Equal(homeRuns + ball.HRCount, DatabaseManager.ActiveUser.GetActiveSeasonProgress().totalProgress);
	}
}
