/*
 * In-game HUD screen. OnShow sets widgets for the game mode, subscribes to head-to-head events and
 * starts the at-bat if none is running. OnUpdate refreshes home runs, clock and outs every frame.
 * ShowHomeRun dims the HUD and plays the banner, and its isHomeRunPlaying flag holds
 * GameManagerBase's next pitch. GameEnded runs once per game, stops the at-bat, writes stats and
 * moves to the mode's results screen.
 */
using UnityEngine;

public class Hud : ScreenBase
{
	[SerializeField] private UILabel m_clockLabel;
	[SerializeField] private UILabel m_homeRunsLabel;
	[SerializeField] private UILabel m_outsLabel;
	[SerializeField] private UILabel m_resultLabel;
	[SerializeField] private UILabel m_pointsLabel;
	[SerializeField] private GameObject m_versusPanel;
	[SerializeField] private UILabel m_versusLabel;
	[SerializeField] private MPPlayerScoreBar m_scoreBar;
	[SerializeField] private MPVersusPanel m_mpVersusPanel;
	[SerializeField] private UIButton m_pauseButton;
	[SerializeField] private UIPanel m_panel;
	[SerializeField] private HomeRunHud m_homeRunHud;

	public UILabel m_totalPoints;
	public BattingTutorialHud battingTutorialHud;
	/// <summary>
	/// Set by ShowHomeRun and cleared by OnHide. GameManagerBase waits while it is true, and
	/// OnUpdate hides the banner once it is false.
	/// </summary>
	public bool isHomeRunPlaying;

	private bool m_canPause = true;
	/// <summary>
	/// Guards GameEnded and pausing, and is reset only when OnShow starts a new at-bat.
	/// </summary>
	private bool m_gameEnded;
	private int m_currentPoints;

	public bool CanPause { get { return m_canPause; } set { m_canPause = value; } }

	public UILabel PointsData { get { return m_pointsLabel; } }

	public int CurrentPoints
	{
		get { return m_currentPoints; }
		set
		{
			// Updates both labels, so 250 shows as "250" and "250 PTS".
			m_currentPoints = value;
			m_pointsLabel.text = value.ToString();
			m_totalPoints.text = value + " PTS";
		}
	}

	public static int RoundDistance(float distance)
	{
		// Rounds to the nearest integer; 401.6 gives 402.
		return Mathf.RoundToInt(distance);
	}

	protected override void OnShow()
	{
		// Arcade shows points instead of outs. Head to head swaps the clock for the score bar, and
		// the tutorial appears only in onboarding.
		bool arcade = GameMode.GetGameMode() == eGameMode.Arcade;
		NGUITools.SetActive(m_outsLabel.gameObject, !arcade);
		NGUITools.SetActive(m_pointsLabel.gameObject, arcade);
		NGUITools.SetActive(m_totalPoints.gameObject, arcade);
		NGUITools.SetActive(battingTutorialHud.gameObject, GameMode.GetGameMode() == eGameMode.Onboarding);
		bool headToHead = GameMode.GetGameMode() == eGameMode.HeadToHead;
		NGUITools.SetActive(m_clockLabel.gameObject, !headToHead);
		NGUITools.SetActive(m_scoreBar.gameObject, headToHead);
		// Returning from the pause menu finds IsAtBat true, so the panels are not reset and the
		// at-bat is not restarted.
		if (headToHead && !GameManagerBase.Instance.IsAtBat)
		{
			HeadToHeadGame game = MultiplayerManager.Instance.ActiveGame;
			m_scoreBar.InitScorePanel(game);
			m_mpVersusPanel.SetGameInfo(game);
			ListenToHeadToHead(true);
		}
		if (!GameManagerBase.Instance.IsAtBat)
		{
			m_canPause = true;
			m_gameEnded = false;
			GameManagerBase.Instance.StartAtBat();
		}
	}

	// A home run's banner does not outlast the Hud (a pause hides it).
	protected override void OnHide()
	{
		isHomeRunPlaying = false;
		// Restores full opacity in case a home-run banner had dimmed the HUD.
		FadeHud(1.0f);
	}

	public override void OnUpdate()
	{
		BallBase ball = BallBase.Instance;
		if (ball == null || Timer.Instance == null)
		{
			return;
		}
		if (!isHomeRunPlaying && m_homeRunHud.gameObject.activeSelf)
		{
			NGUITools.SetActive(m_homeRunHud.gameObject, false);
		}
		m_homeRunsLabel.text = "HR " + ball.HRCount;
		if (GameMode.GetGameMode() != eGameMode.Arcade)
		{
			m_clockLabel.text = ClockText(Timer.Instance.TotalTime);
			// Authentic single player shows the limit, as "OUTS 3/10", and other modes show "OUTS
			// 3".
			m_outsLabel.text = GameManagerBase.Instance.UsesAuthenticAI ? "OUTS " + ball.Outs + "/" + GameManagerBase.Instance.OutsPerRound : "OUTS " + ball.Outs;
		}
		// Head to head: when the match's clock runs out the match is complete here.
		if (GameMode.GetGameMode() == eGameMode.HeadToHead)
		{
			MultiplayerManager.Instance.CheckForMatchComplete();
		}
	}

	// Head to head: the score bar and versus panel follow the match's events until it ends (the Hud outlives games).
	private void ListenToHeadToHead(bool listen)
	{
		MultiplayerManager mp = MultiplayerManager.Instance;
		// Removing every handler first means a repeated call never doubles a subscription.
		// Removing a handler that is not subscribed does nothing.
		mp.GameDataUpdateEvent -= m_scoreBar.GameDataUpdateHandler;
		mp.GameDataServerUpdateEvent -= m_scoreBar.GameDataUpdateHandler;
		mp.GameTimeUpdateEvent -= m_scoreBar.GameTimeUpdateHandler;
		mp.LocalPlayerReadyEvent -= m_mpVersusPanel.ShowWaitingLabel;
		mp.GameReadyEvent -= OnHeadToHeadReady;
		mp.GameStartEvent -= OnHeadToHeadStarted;
		mp.LocalPlayerCompleteEvent -= m_mpVersusPanel.ShowRoundEndMessage;
		mp.GameEndEvent -= OnHeadToHeadEnded;
		if (!listen)
		{
			return;
		}
		mp.GameDataUpdateEvent += m_scoreBar.GameDataUpdateHandler;
		mp.GameDataServerUpdateEvent += m_scoreBar.GameDataUpdateHandler;
		mp.GameTimeUpdateEvent += m_scoreBar.GameTimeUpdateHandler;
		mp.LocalPlayerReadyEvent += m_mpVersusPanel.ShowWaitingLabel;
		mp.GameReadyEvent += OnHeadToHeadReady;
		mp.GameStartEvent += OnHeadToHeadStarted;
		mp.LocalPlayerCompleteEvent += m_mpVersusPanel.ShowRoundEndMessage;
		mp.GameEndEvent += OnHeadToHeadEnded;
	}

	private void OnHeadToHeadReady(HeadToHeadGame game)
	{
		m_mpVersusPanel.ShowGameReady();
	}

	private void OnHeadToHeadStarted(HeadToHeadGame game)
	{
		m_mpVersusPanel.StartGame();
	}

	private void OnHeadToHeadEnded(HeadToHeadGame game)
	{
		// Unsubscribes before ending so no further match events reach the score bar or this
		// screen.
		ListenToHeadToHead(false);
		NGUITools.SetActive(m_mpVersusPanel.gameObject, false);
		GameEnded();
	}

	private static string ClockText(int seconds)
	{
		// Minutes, then seconds padded to two digits, so 125 gives "2:05". SetTimeLeft clamps
		// negatives to 0, giving "0:00".
		return string.Format("{0}:{1}", seconds / 60, (seconds % 60).ToString("D2"));
	}

	public void SetTimeLeft(int seconds)
	{
		m_clockLabel.text = ClockText(Mathf.Max(seconds, 0));
	}

	public void ShowPitch()
	{
		m_resultLabel.text = "PITCH";
	}

	public void ShowResult(string result)
	{
		m_resultLabel.text = result;
	}

	public void ShowHomeRun(HomeRunData homeRun, int distancePoints, int streakPoints, int multiplier, bool isRecord, bool isAuthentic)
	{
		BallBase ball = BallBase.Instance;
		m_resultLabel.text = "HOME RUN " + RoundDistance(homeRun.Distance) + " FT";
		isHomeRunPlaying = true;
		// Dims the HUD to 0.7 while the banner plays. OnHide and ResumeGame set it back to 1.
		FadeHud(0.7f);
		NGUITools.SetActive(m_homeRunHud.gameObject, true);
		// The animation runs as a coroutine on the banner object. A multiplier above 1 is passed
		// as a flag, and pitch angle and magnitude use one decimal.
		m_homeRunHud.StartCoroutine(m_homeRunHud.StartHomeRunAnimation(distancePoints.ToString(), RoundDistance(homeRun.Distance).ToString(),
			streakPoints.ToString(), multiplier.ToString(), ball.PitchAngle.ToString("0.0"), ball.Magnitude.ToString("0.0"),
			multiplier > 1, isRecord, isAuthentic, homeRun.BallType, 1));
	}

	public void FadeHud(float alpha)
	{
		m_panel.alpha = alpha;
	}

	// The home runs this batter must beat to advance, from those already on the board.
	public void DisplayVersusPanel()
	{
		m_versusLabel.text = "HR TO ADVANCE: " + AuthenticAI.Instance.HomeRunsToAdvance();
		NGUITools.SetActive(m_versusPanel, true);
	}

	public void HideVersusPanel()
	{
		NGUITools.SetActive(m_versusPanel, false);
	}

	private void OnPauseClicked()
	{
		// Ignored once the game has ended or pausing is off. The button stays disabled until
		// ResumeGame, and Pause sets the time scale to 0.
		if (!m_canPause || m_gameEnded)
		{
			return;
		}
		m_pauseButton.isEnabled = false;
		GameManagerBase.Pause();
		ScreenManager.ShowScreen("PauseMenu", false);
	}

	public void ResumeGame()
	{
		m_pauseButton.isEnabled = true;
		FadeHud(1.0f);
	}

	public void StopSync()
	{
		GameManagerBase.Instance.StopAtBat();
	}

	// The game is over: its stats go to the user's record, then the results.
	public void GameEnded()
	{
		// A second call returns here, so stats and the screen change happen once per game.
		if (m_gameEnded)
		{
			return;
		}
		m_gameEnded = true;
		m_canPause = false;
		HideVersusPanel();
		GameManagerBase.Instance.StopAtBat();
		// With the game inactive, AtBat's loop would also stop at its next check.
		BallBase.Instance.IsGameActive = false;

		bool arcade = GameMode.GetGameMode() == eGameMode.Arcade;
		StatsTracker stats = StatsTracker.Instance;
		// Arcade records its own arcade total time instead of the normal clock.
		stats.SetStat(StatsTracker.eStatType.GameDuration, arcade ? Timer.Instance.TotalTimeArcade : Timer.Instance.TotalTime);
		stats.SetStat(StatsTracker.eStatType.GamesPlayed, 1);
		if (GameManagerBase.Instance.UsesAuthenticAI)
		{
			// The final position is zero-based, so 0 becomes place 1, which counts as a win and
			// any other place as a loss.
			int place = AuthenticAI.Instance.GetFinalPositionForPlayer(DatabaseManager.ActiveUser.PlayerUsed) + 1;
			stats.SetStat(StatsTracker.eStatType.Placed, place);
			stats.SetStat(StatsTracker.eStatType.PositionTotal, place);
			stats.SetStat(place == 1 ? StatsTracker.eStatType.GamesWon : StatsTracker.eStatType.GamesLost, 1);
		}
		else if (GameMode.GetGameMode() == eGameMode.HeadToHead)
		{
			// Win or loss comes from the completed game's result for the local player.
			stats.SetStat(MultiplayerManager.Instance.CompletedGame.LocalPlayerVictory() ? StatsTracker.eStatType.GamesWon : StatsTracker.eStatType.GamesLost, 1);
		}
		stats.EndOfMatch(GameMode.GetGameMode() == eGameMode.Authentic, GameMode.GetPlayMode() == ePlayMode.SinglePlayer);

		if (arcade)
		{
			// Arcade saves objective progress and shows its post-game screen without leaving the
			// scene.
			ArcadeObjectivesManager.Instance.SaveObjectivesProgress();
			ScreenManager.ShowScreen("PostGameArcade", false);
		}
		else
		{
			// Stores which screen the front end opens: DerbyResults for authentic single player,
			// ResultScreen for head to head, otherwise MainMenu.
			PlayerPrefs.SetString("OverrideDefaultScreen", GameManagerBase.Instance.UsesAuthenticAI ? "DerbyResults" : GameMode.GetGameMode() == eGameMode.HeadToHead ? "ResultScreen" : "MainMenu");
			ScreenManager.LoadToFrontEnd();
		}
	}
}
