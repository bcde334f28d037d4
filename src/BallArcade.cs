/*
 * Adds arcade scoring: each home run earns distance points from Hud.RoundDistance, multiplied by
 * the current streak up to m_maxStreakMultiplier. The points go into a total that resets each
 * at-bat and is passed to stats, the timer, arcade objectives and the HUD.
 */
using UnityEngine;

public class BallArcade : BallBase
{
	[SerializeField] private int m_maxStreakMultiplier = 5;

	private int m_totalPoints;

	public int TotalPoints { get { return m_totalPoints; } }

	public override void StartAtBat()
	{
		base.StartAtBat();
		m_totalPoints = 0;
	}

	protected override void OnHomeRun(HomeRunData homeRun, bool isRecord)
	{
		int multiplier = Mathf.Min(m_hrStreak, m_maxStreakMultiplier);
		int distancePoints = Hud.RoundDistance(homeRun.Distance);
		// The streak already counts this home run, so the multiplier is at least 1. For example,
		// 420 distance points on a streak of 3 add 840 streak points, 1260 in all.
		int streakPoints = distancePoints * (multiplier - 1);
		homeRun.Points = distancePoints + streakPoints;
		m_totalPoints += homeRun.Points;
		StatsTracker.Instance.SetStat(StatsTracker.eStatType.Score, m_totalPoints);
		Timer.Instance.HRCount = m_hrCount;
		ArcadeObjectivesManager.Instance.HomeRunHit(homeRun, m_hrStreak, m_totalPoints, DatabaseManager.ActiveUser.StadiumUsed);
		Hud hud = ScreenManager.GetLoadedScreen<Hud>("Hud");
		if (hud != null)
		{
			hud.CurrentPoints = m_totalPoints;
			hud.ShowHomeRun(homeRun, distancePoints, streakPoints, multiplier, isRecord, false);
		}
	}
}
