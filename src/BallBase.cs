/*
 * Drives the pitched and batted ball. Pitch sets a path and timings, and Update moves the ball to
 * the plate. When the swing reaches its contact point, the static hit model decides miss, foul,
 * out or home run and launches the ball; on landing, stats, streaks, bonus-ball rewards and
 * objectives are recorded. Subclasses react through OnSwingMissed, OnBallLanded and OnHomeRun. The
 * batter's power and contact are the player's plus equipment and boosts, and the static window,
 * fence and Hit functions are shared with the derby simulation.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BallBase : MonoBehaviour
{
	public enum eBallType { Any, Default, Golden, MLBuck }

	public enum HomeRunField { Out, Left, Center, Right }

	public enum ePitchState { Idle, Windup, ToPlate, InPlay, Done }

	[System.Serializable]
	public class Tweakables
	{
		public GameObject m_bat;
		public GameObject m_panel;
	}

	public Tweakables tweakables;

	[SerializeField] protected GameObject m_visual;
	[SerializeField] protected GameObject m_jumbotron;
	/// <summary>
	/// After a bonus ball the user's countdown is reset to this many pitches.
	/// </summary>
	[SerializeField] protected int m_pitchesPerBonusBall = 12;

	/// <summary>
	/// Fence distances are in feet, matching Hit's distance; a yaw beyond FOUL_ANGLE degrees either
	/// side is foul.
	/// </summary>
	public const float FENCE_CENTER = 400f;
	public const float FENCE_LINES = 330f;
	public const float FOUL_ANGLE = 45f;

	private static BallBase instance;

	protected ePitchState m_state;
	protected Vector3[] m_path;
	protected Vector2 m_plateCrossing;
	protected float m_pitchSpeed, m_power, m_contact;
	protected float m_releaseTime, m_arrivalTime, m_landTime;
	protected eBallType m_ballType = eBallType.Default;
	protected int m_hrCount, m_hrStreak, m_bestHRStreak, m_swings;
	protected float m_longestHR;
	protected HomeRunData m_lastHomeRun;

	private StadiumCamera m_stadiumCamera;
	private PlayerModel m_playerModel;
	private MoveCamera m_moveCamera;
	private TouchManager m_touchManager;
	private UICameraRef m_uiCameraRef;

	public static BallBase Instance { get { return instance; } }

	public bool IsGameActive { get; set; }
	public bool BallHitField { get; set; }
	public float Magnitude { get; protected set; }
	public float Yaw { get; protected set; }
	public float PitchAngle { get; protected set; }
	public float Distance { get; protected set; }
	public bool BallIsFoul { get; protected set; }
	public bool BallOut { get; protected set; }
	public bool HitHRCollider { get; protected set; }
	public bool Swung { get; protected set; }
	public int HRCount { get { return m_hrCount; } }
	public int BestHRStreak { get { return m_bestHRStreak; } }
	public int Swings { get { return m_swings; } }
	/// <summary>
	/// Swings that gave no home run, less a ball still in the air, which is undecided. For example,
	/// 10 swings, 3 home runs and one in play give 6 outs.
	/// </summary>
	public int Outs { get { return m_swings - m_hrCount - (m_state == ePitchState.InPlay ? 1 : 0); } }
	public float LongestHR { get { return m_longestHR; } }
	public ePitchState PitchState { get { return m_state; } }
	public eBallType BallType { get { return m_ballType; } }

	public StadiumCamera StadiumCamera
	{
		// Each scene object is found on first use and cached; a destroyed cached object compares
		// equal to null in Unity, so it is looked up again.
		get { return m_stadiumCamera != null ? m_stadiumCamera : (m_stadiumCamera = FindObjectOfType(typeof(StadiumCamera)) as StadiumCamera); }
		set { m_stadiumCamera = value; }
	}
	public PlayerModel PlayerModel { get { return m_playerModel != null ? m_playerModel : (m_playerModel = FindObjectOfType(typeof(PlayerModel)) as PlayerModel); } }
	public MoveCamera MoveCamera { get { return m_moveCamera != null ? m_moveCamera : (m_moveCamera = FindObjectOfType(typeof(MoveCamera)) as MoveCamera); } }
	public TouchManager TouchManager { get { return m_touchManager != null ? m_touchManager : (m_touchManager = FindObjectOfType(typeof(TouchManager)) as TouchManager); } }
	public UICameraRef UICameraReference { get { return m_uiCameraRef != null ? m_uiCameraRef : (m_uiCameraRef = FindObjectOfType(typeof(UICameraRef)) as UICameraRef); } }

	protected virtual void Awake()
	{
		instance = this;
	}

	protected virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void Hide(bool hide)
	{
		m_visual.SetActive(!hide);
	}

	public void DisplayJumbotron(bool display)
	{
		m_jumbotron.SetActive(display);
	}

	public virtual void StartAtBat()
	{
		// Resets the per-at-bat totals that Outs, streaks and the longest home run read.
		m_hrCount = 0;
		m_hrStreak = 0;
		m_bestHRStreak = 0;
		m_swings = 0;
		m_longestHR = 0f;
		IsGameActive = true;
		ResetBall();
	}

	public void Quit()
	{
		IsGameActive = false;
		// Done stops Update from moving the ball.
		m_state = ePitchState.Done;
		if (Timer.Instance != null)
		{
			Timer.Instance.Quit();
		}
	}

	public void ResetBall()
	{
		m_state = ePitchState.Idle;
		BallHitField = false;
		BallIsFoul = false;
		BallOut = false;
		HitHRCollider = false;
		Swung = false;
		Magnitude = Yaw = PitchAngle = Distance = 0f;
		Hide(false);
		// The Rigidbody sleeps so physics does not move the ball while the script places it.
		GetComponent<Rigidbody>().Sleep();
	}

	// The pitcher lets go of the ball after the windup; it follows the path's nodes and crosses the plate at node 2.
	public void Pitch(Vector3[] path, float speedMph, float windup)
	{
		m_path = path;
		m_pitchSpeed = speedMph;
		m_power = BatterPower();
		m_contact = BatterContact();
		// Node 2's x and y are where the pitch crosses the plate; swing aim is measured from this
		// point.
		m_plateCrossing = new Vector2(path[2].x, path[2].y);
		m_releaseTime = Time.time + windup;
		// 0.44704 converts mph to metres per second. For example, 18.4 m to the plate at 90 mph
		// (40.2 m/s) takes about 0.46 s.
		m_arrivalTime = m_releaseTime + PathLength(path, 2) / (speedMph * 0.44704f);
		m_ballType = NextBallType();
		transform.position = path[0];
		m_state = ePitchState.Windup;
	}

	/// <summary>
	/// Sums the segment lengths from node 0 up to node toNode.
	/// </summary>
	private static float PathLength(Vector3[] path, int toNode)
	{
		float length = 0f;
		for (int i = 0; i < toNode; ++i)
		{
			length += Vector3.Distance(path[i], path[i + 1]);
		}
		return length;
	}

	private eBallType NextBallType()
	{
		List<int> countdown = DatabaseManager.ActiveUser.BonusBallCountdown;
		List<ObjectPersistence.TunableBonusBall> bonusBalls = DatabaseManager.TunableDB.TunableData.BonusBalls;
		// Onboarding, or an empty countdown or bonus-ball table, always gives a plain ball.
		if (countdown.Count == 0 || bonusBalls.Count == 0 || GameMode.GetGameMode() == eGameMode.Onboarding)
		{
			return eBallType.Default;
		}
		// Only the first countdown entry is used. With 12, eleven pitches after a reset take it
		// from 11 down to 1, and the twelfth reaches 0 and draws a random bonus type.
		if (--countdown[0] > 0)
		{
			return eBallType.Default;
		}
		countdown[0] = m_pitchesPerBonusBall;
		return bonusBalls[Random.Range(0, bonusBalls.Count)].BallType;
	}

	protected virtual void Update()
	{
		if (m_state == ePitchState.Windup && Time.time >= m_releaseTime)
		{
			m_state = ePitchState.ToPlate;
		}
		if (m_state == ePitchState.ToPlate)
		{
			// Progress is 0 at release and 1 at the plate; past 1 the ball carries from node 2
			// toward node 3 over one more flight time.
			float flight = m_arrivalTime - m_releaseTime;
			float progress = (Time.time - m_releaseTime) / flight;
			transform.position = progress < 1f ? Vector3.Lerp(m_path[0], m_path[2], progress) : Vector3.Lerp(m_path[2], m_path[3], Mathf.Clamp01(progress - 1f));

			// A pitch the batter lets go by: no swing has started by the time it is past the plate and the swing's reach.
			if (Time.time > m_arrivalTime + TimingWindow(m_contact) && !TouchManager.UserTriggeredSwing && !Swung)
			{
				PlayerModel.NotSwinged(true);
				m_state = ePitchState.Done;
			}
		}
		else if (m_state == ePitchState.InPlay && Time.time >= m_landTime)
		{
			// The landing spot comes from yaw and distance, not from the physics flight.
			transform.position = LandingPoint();
			GetComponent<Rigidbody>().Sleep();
			BallHitField = true;
			m_state = ePitchState.Done;
			// Head to head: a ball landing once the match's clock has run out is not sent (MultiplayerManager), so it counts nowhere.
			if (GameMode.GetGameMode() != eGameMode.HeadToHead || (MultiplayerManager.Instance.IsGameStarted && !MultiplayerManager.Instance.IsGameTimedOut))
			{
				OnBallLanded();
			}
			SprayChart sprayChart = FindObjectOfType<SprayChart>();
			if (sprayChart != null)
			{
				sprayChart.CompleteSprayChartLine(transform.position);
				// An out or foul gets the hit colour, a golden home run the golden colour, and any
				// other home run the home-run colour.
				sprayChart.UpdateSprayChartLineColors(!HitHRCollider ? SprayChartMesh.LineColor.Hit : m_ballType == eBallType.Golden ? SprayChartMesh.LineColor.Golden : SprayChartMesh.LineColor.HomeRun);
			}
		}
	}

	// The bat reaches the contact point of its swing (PlayerModel calls this).
	public void SetAnimContactPointReady(Vector3 contactPoint)
	{
		if (m_state != ePitchState.Windup && m_state != ePitchState.ToPlate)
		{
			return;
		}
		Swung = true;
		++m_swings;
		Vector3 reticule = TouchManager.tweakables.m_reticule.transform.position;
		// Aim is the reticule's x and y less the plate crossing, so (0,0) is dead on.
		Vector2 aim = new Vector2(reticule.x, reticule.y) - m_plateCrossing;
		// Timing is negative for an early swing and positive for a late one.
		float timing = Time.time - m_arrivalTime;
		float exitVelocity, launchAngle, yaw, distance;
		bool contact = Hit(timing, aim, m_power, m_contact, m_pitchSpeed, BatsLeft(), out exitVelocity, out launchAngle, out yaw, out distance) && m_state == ePitchState.ToPlate;
		StatsTracker.Instance.IncrementStat(StatsTracker.eStatType.Swings, 1);
		StatsTracker.Instance.IncrementStat(StatsTracker.eStatType.RoundSwings, 1);
		if (!contact)
		{
			BallOut = true;
			m_hrStreak = 0;
			PlayerModel.SwingIsMiss(true);
			GameEventManager.OnSwingMiss();
			OnSwingMissed();
			return;
		}

		Magnitude = exitVelocity;
		PitchAngle = launchAngle;
		Yaw = yaw;
		Distance = distance;
		BallIsFoul = Mathf.Abs(yaw) > FOUL_ANGLE;
		// A home run must be fair and reach the fence distance at its yaw; anything else hit fair
		// or foul counts as an out.
		HitHRCollider = !BallIsFoul && distance >= FenceDistance(yaw);
		BallOut = !HitHRCollider;
		StatsTracker.Instance.IncrementStat(StatsTracker.eStatType.BallsHit, 1);
		if (BallIsFoul)
		{
			StatsTracker.Instance.IncrementStat(StatsTracker.eStatType.FoulBalls, 1);
		}
		PlayerModel.SwingIsMiss(false);
		GameEventManager.OnHitBall();
		ShowResult(BallIsFoul ? "FOUL" : "HIT");

		float speed = exitVelocity * 0.44704f;
		GetComponent<Rigidbody>().WakeUp();
		// A negative pitch about x tilts the forward vector upward by launchAngle, then yaw turns
		// it.
		GetComponent<Rigidbody>().velocity = Quaternion.Euler(-launchAngle, yaw, 0f) * new Vector3(0f, 0f, speed);
		// Landing is driven by this timer in Update, not by a collision.
		m_landTime = Time.time + HangTime(exitVelocity, launchAngle);
		m_state = ePitchState.InPlay;

		SprayChart sprayChart = FindObjectOfType<SprayChart>();
		if (sprayChart != null)
		{
			sprayChart.FadeOutPreviousLines();
			sprayChart.AddSprayChartLine(transform.position);
			sprayChart.InitializeLineSprayChartLine();
		}
	}

	private Vector3 LandingPoint()
	{
		// 3.2808 feet per metre; the point is measured from the world origin along the yaw.
		float meters = Distance / 3.2808f;
		return Quaternion.Euler(0f, Yaw, 0f) * new Vector3(0f, 0f, meters);
	}

	protected virtual void OnSwingMissed()
	{
		m_state = ePitchState.Done;
		ShowResult("STRIKE");
	}

	protected void ShowResult(string result)
	{
		Hud hud = ScreenManager.GetLoadedScreen<Hud>("Hud");
		if (hud != null)
		{
			hud.ShowResult(result);
		}
	}

	protected virtual void OnBallLanded()
	{
		if (!HitHRCollider)
		{
			m_hrStreak = 0;
			if (!BallIsFoul)
			{
				// Fair outs add their distance to the total; fouls add nothing.
				StatsTracker.Instance.IncrementStat(StatsTracker.eStatType.TotalDistance, Mathf.Round(Distance));
			}
			ShowResult(BallIsFoul ? "FOUL" : "OUT " + Hud.RoundDistance(Distance) + " FT");
			return;
		}

		++m_hrCount;
		++m_hrStreak;
		m_bestHRStreak = Mathf.Max(m_bestHRStreak, m_hrStreak);
		// A record must beat both this at-bat's longest and the stored record; the live distance
		// is unrounded while m_longestHR is rounded.
		bool isRecord = Distance > m_longestHR && Distance > RecordLongestHR();
		m_longestHR = Mathf.Max(m_longestHR, Mathf.Round(Distance));

		StatsTracker stats = StatsTracker.Instance;
		stats.IncrementStat(StatsTracker.eStatType.HRTotal, 1);
		stats.IncrementStat(StatsTracker.eStatType.RoundHRTotal, 1);
		stats.IncrementStat(StatsTracker.eStatType.TotalDistance, Mathf.Round(Distance));
		stats.IncrementStat(StatsTracker.eStatType.TotalHRDistance, Mathf.Round(Distance));
		stats.SetStat(StatsTracker.eStatType.HRStreak, Mathf.Max(stats.GetStat(StatsTracker.eStatType.HRStreak), m_hrStreak));
		stats.SetStat(StatsTracker.eStatType.LongestHR, Mathf.Max(stats.GetStat(StatsTracker.eStatType.LongestHR), Mathf.Round(Distance)));

		// Distance is rounded to whole feet. Opposite field is a yaw past 15 degrees toward where
		// a late swing sends the ball: positive for a right-handed batter, negative for a
		// left-handed one.
		m_lastHomeRun = new HomeRunData
		{
			Distance = Mathf.Round(Distance),
			Time = Time.time,
			GoldenBall = m_ballType == eBallType.Golden,
			OppositeField = BatsLeft() ? Yaw < -15f : Yaw > 15f,
			Direction = Field(Yaw),
			BallType = m_ballType,
			BatUsed = DatabaseManager.ActiveUser.ActiveBat,
			Height = PitchAngle,
			HitTargets = new List<ArcadeObjectivesManager.BallHitObject>(),
			Stadium = DatabaseManager.ActiveUser.StadiumUsed,
			PlayerId = DatabaseManager.ActiveUser.PlayerUsed,
			GameMode = GameMode.GetGameMode(),
		};
		AwardBonusBall(stats);
		List<ObjectPersistence.UserObjectiveProgress> completedObjectives;
		ObjectPersistence.ObjectivesManager.Instance.MarkHomeRunHit(m_lastHomeRun, out completedObjectives);
		OnHomeRun(m_lastHomeRun, isRecord);
		GameEventManager.OnHomeRunHit(m_hrCount);
	}

	private void AwardBonusBall(StatsTracker stats)
	{
		if (m_ballType == eBallType.Default)
		{
			return;
		}
		// The reward amount comes from the tunable entry for this ball type.
		ObjectPersistence.TunableBonusBall bonus = DatabaseManager.TunableDB.TunableData.BonusBalls.Find(x => x.BallType == m_ballType);
		bool golden = m_ballType == eBallType.Golden;
		stats.IncrementStat(golden ? StatsTracker.eStatType.GoldBalls : StatsTracker.eStatType.MLBuckBalls, 1);
		stats.IncrementStat(golden ? StatsTracker.eStatType.GoldBallEarnings : StatsTracker.eStatType.MLBuckBallEarnings, bonus.RewardAmount);
	}

	protected virtual void OnHomeRun(HomeRunData homeRun, bool isRecord)
	{
	}

	private float RecordLongestHR()
	{
		// The stored record is looked up separately for authentic versus other modes and for
		// single versus multiplayer.
		return DatabaseManager.ActiveUser.GetRecord(StatsTracker.eStatType.LongestHR, GameMode.GetGameMode() == eGameMode.Authentic, GameMode.GetPlayMode() == ePlayMode.SinglePlayer);
	}

	public static bool BatsLeft()
	{
		return DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed).ShouldBatLeft;
	}

	// The batter's power and contact: the player's, plus the bat's, glove's and cleats', plus the boosts in use.
	public static int BatterPower()
	{
		return BatterStat(DatabaseManager.PlayerDb.GetPlayerPower(DatabaseManager.ActiveUser.PlayerUsed), item => item.Power, boost => boost.Power);
	}

	public static int BatterContact()
	{
		return BatterStat(DatabaseManager.PlayerDb.GetPlayerContact(DatabaseManager.ActiveUser.PlayerUsed), item => item.Contact, boost => boost.Contact);
	}

	private static int BatterStat(int player, System.Func<ObjectPersistence.IEquipment, int> equipment, System.Func<ObjectPersistence.IConsumable, int> boost)
	{
		return player + EquipmentInUse().Sum(equipment) + BoostsInUse().Sum(boost);
	}

	private static IEnumerable<ObjectPersistence.IEquipment> EquipmentInUse()
	{
		ObjectPersistence.User user = DatabaseManager.ActiveUser;
		ObjectPersistence.IEquipment[] items = { DatabaseManager.EquipmentDb.GetBat(user.ActiveBat), DatabaseManager.EquipmentDb.GetGlove(user.ActiveGlove), DatabaseManager.EquipmentDb.GetCleat(user.ActiveCleat) };
		foreach (ObjectPersistence.IEquipment item in items)
		{
			if (item != null)
			{
				yield return item;
			}
		}
	}

	private static IEnumerable<ObjectPersistence.IConsumable> BoostsInUse()
	{
		foreach (int id in DatabaseManager.ActiveUser.ConsumablesUsed)
		{
			ObjectPersistence.IConsumable boost = DatabaseManager.ConsumableDb.GetConsumable(id);
			if (boost != null)
			{
				yield return boost;
			}
		}
	}

	// How early or late (seconds) a swing may meet the ball, and how far (meters) the bat may be from it.
	public static float TimingWindow(float contact)
	{
		// Contact is clamped to 0–150, so the window runs from 0.08 s to 0.305 s and the radius
		// from 0.10 m to 0.25 m.
		return 0.08f + 0.0015f * Mathf.Clamp(contact, 0f, 150f);
	}

	public static float ContactRadius(float contact)
	{
		return 0.10f + 0.001f * Mathf.Clamp(contact, 0f, 150f);
	}

	public static float FenceDistance(float yaw)
	{
		// Yaw 0 gives 400 ft, 22.5 gives 365 ft and 45 gives 330 ft; Lerp clamps, so any wider yaw
		// stays at 330.
		return Mathf.Lerp(FENCE_CENTER, FENCE_LINES, Mathf.Abs(yaw) / FOUL_ANGLE);
	}

	public static HomeRunField Field(float yaw)
	{
		// Within 15 degrees either side is center; negative yaw is left and positive is right.
		return yaw < -15f ? HomeRunField.Left : (yaw > 15f ? HomeRunField.Right : HomeRunField.Center);
	}

	public static float HangTime(float exitVelocityMph, float launchAngle)
	{
		// 1.7 times the time to reach the top of the flight, at least 0.5 s. For example, 100 mph
		// at 30 degrees gives 44.7 × 0.5 / 9.81 ≈ 2.28 s, times 1.7 ≈ 3.9 s; a zero or negative
		// angle gives 0.5 s.
		return Mathf.Max(0.5f, 1.7f * exitVelocityMph * 0.44704f * Mathf.Sin(Mathf.Max(launchAngle, 0f) * Mathf.Deg2Rad) / 9.81f);
	}

	// The swing against the pitch: timing (seconds, late is positive), aim (the bat's point less the ball's, meters).
	// Early swings pull the ball, late ones push it the other way; a bat under the ball lifts it; a well met ball
	// leaves the bat faster the more power the batter has. Distance is the carry of a batted ball (feet), about
	// six and a half feet for each mile an hour it leaves the bat faster than a bunt, the most at a 45 degree lift.
	public static bool Hit(float timing, Vector2 aim, float power, float contact, float pitchSpeedMph, bool batsLeft,
		out float exitVelocity, out float launchAngle, out float yaw, out float distance)
	{
		// Timing and aim are scaled to the window and radius, so a value past 1 on either is a
		// miss. For example, contact 100, power 100, a 90 mph pitch and perfect timing and aim
		// give quality 1, 118.5 mph, 28 degrees, yaw 0 and about 484 ft.
		float t = timing / TimingWindow(contact);
		Vector2 a = aim / ContactRadius(contact);
		exitVelocity = launchAngle = yaw = distance = 0f;
		if (Mathf.Abs(t) > 1f || a.magnitude > 1f)
		{
			return false;
		}
		float quality = 1f - 0.3f * Mathf.Abs(t) - 0.3f * a.magnitude;
		exitVelocity = 50f + 0.15f * pitchSpeedMph + (25f + 0.3f * Mathf.Max(power, 0f)) * quality;
		// Aim is the bat less the ball, so a bat under the ball (negative y) raises the launch
		// angle, clamped to −20..75 degrees.
		launchAngle = Mathf.Clamp(28f - 50f * a.y, -20f, 75f);
		yaw = (batsLeft ? -1f : 1f) * 50f * t + 15f * a.x;
		// Below 38 mph, or at a negative launch angle where sin 2θ is negative, the distance is 0.
		distance = 6.6f * Mathf.Max(exitVelocity - 38f, 0f) * Mathf.Sqrt(Mathf.Max(Mathf.Sin(2f * launchAngle * Mathf.Deg2Rad), 0f));
		return true;
	}
}
