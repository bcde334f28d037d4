/*
 * Runs the batting loop. StartAtBat resets round stats, starts the mode's timer and launches the
 * AtBat coroutine. Each cycle of AtBat resets the ball and touch input, waits, picks a pitch path
 * and speed, pitches, and waits for the pitch to finish. Authentic single player ends the round at
 * the outs limit. StopAtBat halts the loop, and Pause and Unpause act through the time scale.
 * Instance is set in Awake and cleared on destroy.
 */
using System.Collections;
using UnityEngine;

public class GameManagerBase : MonoBehaviour
{
	[SerializeField] private float m_startCameraTweenTime = 9.0f;
	[SerializeField] private float m_startCameraPlayerWalkinDelay = 1.0f;
	[SerializeField] private float m_timeBetweenPitches = 2.0f;
	/// <summary>
	/// Applies only when UsesAuthenticAI is true; other modes count outs without a limit.
	/// </summary>
	[SerializeField] private int m_outsPerRound = 10;
	[SerializeField] private Paths m_paths;
	[SerializeField] private PathsArcade m_pathsArcade;
	[SerializeField] private PitchPaths m_pitchPaths;

	private static GameManagerBase instance;

	/// <summary>
	/// Set by ChoosePitch before each pitch, so GetPath returns null until the first pitch.
	/// </summary>
	private iTweenPath m_path;
	private float m_pitchSpeed;
	private bool m_atBat;
	private Coroutine m_atBatRoutine;

	public static GameManagerBase Instance { get { return instance; } }

	public float StartCameraTweenTime { get { return m_startCameraTweenTime; } }
	public float StartCameraPlayerWalkinDelay { get { return m_startCameraPlayerWalkinDelay; } }
	public float PitchSpeed { get { return m_pitchSpeed; } }
	public int OutsPerRound { get { return m_outsPerRound; } }
	public bool IsAtBat { get { return m_atBat; } }

	public bool UsesAuthenticAI
	{
		get { return GameMode.GetGameMode() == eGameMode.Authentic && GameMode.GetPlayMode() == ePlayMode.SinglePlayer; }
	}

	private static bool IsHeadToHead
	{
		get { return GameMode.GetGameMode() == eGameMode.HeadToHead; }
	}

	private static bool UsesArcadePaths
	{
		get { return GameMode.GetGameMode() == eGameMode.Arcade || GameMode.GetGameMode() == eGameMode.Onboarding; }
	}

	private void Awake()
	{
		// The latest Awake wins Instance. Both path sets are prepared here, before any pitch can
		// be chosen.
		instance = this;
		m_paths.SetPaths();
		m_pathsArcade.SetPaths();
	}

	private void OnDestroy()
	{
		// Clears the static only if it still points at this object, so a newer instance is kept.
		if (instance == this)
		{
			instance = null;
		}
	}

	public iTweenPath GetPath()
	{
		return m_path;
	}

	public static void Pause()
	{
		// A time scale of 0 also freezes the scaled WaitForSeconds delays in AtBat. Unpause sets 1
		// rather than any earlier value.
		Time.timeScale = 0f;
		if (TouchManager.Instance != null)
		{
			TouchManager.Instance.PauseGame();
		}
	}

	public static void Unpause()
	{
		Time.timeScale = 1f;
		if (TouchManager.Instance != null)
		{
			TouchManager.Instance.UnpauseGame();
		}
	}

	// The Hud is up for a new turn at the plate: the batter steps in.
	public void StartAtBat()
	{
		m_atBat = true;
		StatsTracker.Instance.SetStat(StatsTracker.eStatType.RoundHRTotal, 0);
		StatsTracker.Instance.SetStat(StatsTracker.eStatType.RoundSwings, 0);
		BallBase.Instance.StartAtBat();
		Pitcher.Instance.PitcherStartedPitching = true;
		BallBase.Instance.MoveCamera.UpdateCamera((int)MoveCameraController.eViewDirection.Game);
		// Arcade uses a countdown timer and starts the objectives for the user's stadium. Other
		// modes just let the clock tick.
		if (GameMode.GetGameMode() == eGameMode.Arcade)
		{
			Timer.Instance.StartTimer = true;
			ArcadeObjectivesManager.Instance.StartGame(DatabaseManager.ActiveUser.StadiumUsed);
		}
		else
		{
			Timer.Instance.TimeTicking = true;
		}
		if (IsHeadToHead)
		{
			MultiplayerManager.Instance.MarkPlayerReady();
		}
		if (GameMode.GetGameMode() == eGameMode.Onboarding)
		{
			OnboardingManager.Instance.WalkUpDone();
		}
		// A second call while a loop runs would start another and overwrite the handle. The Hud's
		// OnShow calls this only when IsAtBat is false.
		m_atBatRoutine = StartCoroutine(AtBat());
	}

	public void StopAtBat()
	{
		if (m_atBatRoutine != null)
		{
			// The pitcher reset and touch disabling happen even when no loop was running.
			StopCoroutine(m_atBatRoutine);
		}
		m_atBatRoutine = null;
		m_atBat = false;
		Pitcher.Instance.PitchComplete();
		Pitcher.Instance.PitcherStartedPitching = false;
		TouchManager.Instance.ScreenTouchable = false;
	}

	private IEnumerator AtBat()
	{
		BallBase ball = BallBase.Instance;
		Hud hud = ScreenManager.GetLoadedScreen<Hud>("Hud");
		// The loop ends either by break, which clears the handle below, or through EndRound, whose
		// StopAtBat has already cleared it.
		while (true)
		{
			ball.ResetBall();
			TouchManager.Instance.Reset();
			ball.PlayerModel.ResetAnimation(true);
			GameEventManager.OnReset();
			// Touch is re-enabled only when the game is not paused.
			if (!TouchManager.Instance.GamePaused)
			{
				TouchManager.Instance.ScreenTouchable = true;
				TouchManager.Instance.TurnOnStrikeZone();
			}

			yield return new WaitForSeconds(m_timeBetweenPitches);
			// Holds the pitch while a home-run banner plays, onboarding is not ready, or a
			// head-to-head match has not started. These are checked every frame.
			while (hud.isHomeRunPlaying || (OnboardingManager.Instance != null && !OnboardingManager.Instance.ReadyForPitch) || (IsHeadToHead && !MultiplayerManager.Instance.IsGameStarted))
			{
				yield return null;
			}
			// Checked after the waits, so a game ending or a StopAtBat during them stops the loop
			// before another pitch.
			if (!ball.IsGameActive || !Pitcher.Instance.PitcherStartedPitching || (GameMode.GetGameMode() == eGameMode.Arcade && Timer.Instance.TimeLeft <= 0f) || (IsHeadToHead && MultiplayerManager.Instance.IsGameTimedOut))
			{
				break;
			}

			ChoosePitch();
			Pitcher.Instance.StartPitch();
			ball.PlayerModel.LoadForSwing(true);
			ball.Pitch(m_path.nodes.ToArray(), m_pitchSpeed, Pitcher.Instance.WindupTime);
			// The path's node list is copied to an array, and the pitcher's windup time is passed
			// so the ball leaves in step with the animation.
			StatsTracker.Instance.IncrementStat(StatsTracker.eStatType.Pitches, 1);
			hud.ShowPitch();
			// Polls each frame until the ball reports the pitch done.
			while (ball.PitchState != BallBase.ePitchState.Done)
			{
				yield return null;
			}
			Pitcher.Instance.PitchComplete();
			if (IsHeadToHead && MultiplayerManager.Instance.ActiveGame != null)
			{
				// Head to head pushes the score after every pitch: home runs, rounded total
				// distance and rounded longest home run.
				MultiplayerManager.Instance.UpdateLocalPlayerScore(ball.HRCount, Mathf.RoundToInt(StatsTracker.Instance.GetStat(StatsTracker.eStatType.TotalDistance)), Mathf.RoundToInt(ball.LongestHR));
			}
			yield return new WaitForSeconds(1.0f);
			while (hud.isHomeRunPlaying)
			{
				yield return null;
			}

			// Checked only after any banner ends. With 10 outs per round, the tenth out ends the
			// round once its banner is over.
			if (UsesAuthenticAI && ball.Outs >= m_outsPerRound)
			{
				EndRound();
				yield break;
			}
		}
		m_atBatRoutine = null;
	}

	private void ChoosePitch()
	{
		// Arcade and onboarding use the arcade set. Names and speeds are parallel arrays read at
		// the same index.
		string[] names = UsesArcadePaths ? m_pathsArcade.GetPaths() : m_paths.GetPaths();
		Vector2[] speeds = UsesArcadePaths ? m_pathsArcade.GetPathsSpeed() : m_paths.GetPathsSpeed();
		// The integer Random.Range excludes its maximum, giving 0..Length-1. Onboarding then
		// overrides it with a scripted index, otherwise a test path of 0 or more overrides it.
		int index = Random.Range(0, names.Length);
		if (GameMode.GetGameMode() == eGameMode.Onboarding)
		{
			index = OnboardingManager.Instance.GetOnboardingPitchIndex;
		}
		else if (m_paths.getTestPath() >= 0)
		{
			index = m_paths.getTestPath();
		}
		// Path names match case-insensitively. If no path matches, Array.Find returns null.
		m_path = System.Array.Find(m_pitchPaths.Paths, p => string.Equals(p.pathName, names[index], System.StringComparison.OrdinalIgnoreCase));
		// The speed is drawn between the index's x and y; for (80, 90) any value from 80 to 90.
		m_pitchSpeed = Random.Range(speeds[index].x, speeds[index].y);
	}

	// The batter's round in the derby is over: its home runs go on the board, and the board comes up.
	private void EndRound()
	{
		BallBase ball = BallBase.Instance;
		// Runs from inside the AtBat coroutine, which yield-breaks right after this returns.
		StopAtBat();
		Timer.Instance.TimeTicking = false;
		// The human's home runs and rounded longest home run go to the AI before the round's stats
		// close and the results screen opens.
		AuthenticAI.Instance.EndHumanAtBat(ball.HRCount, Mathf.RoundToInt(ball.LongestHR));
		StatsTracker.Instance.EndOfRound(true, true);
		ScreenManager.ShowScreen("RoundResults", false);
	}
}
