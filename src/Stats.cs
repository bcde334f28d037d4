/*
 * Fills two StatsBlock panels with the active user's career stats and shows the user's multiplayer
 * rating. Each label is the stat's enum name, split into words and uppercased.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class Stats : MonoBehaviour
{
	[SerializeField] private StatsBlock m_arcadeBlock;
	[SerializeField] private StatsBlock m_authenticBlock;
	[SerializeField] private UILabel m_ratingLabel;

	public void UpdateUserStats()
	{
		SetUp(m_arcadeBlock, "ARCADE", false);
		SetUp(m_authenticBlock, "DERBY", true);
		UpdateMultiplayerRating();
	}

	private static void SetUp(StatsBlock block, string title, bool isAuthentic)
	{
		StatsTracker.eStatType[] types = ObjectPersistence.UserStore.ModeCareerStatsType[isAuthentic ? 1 : 0][1];
		// Inserts a space between a lowercase and an uppercase letter, and before the last capital
		// of a run of capitals, so HomeRunsHit gives HOME RUNS HIT and RBITotal gives RBI TOTAL.
		string[] labels = types.Select(t => Regex.Replace(t.ToString(), "(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ").ToUpper()).ToArray();
		float[] values = types.Select(t => DatabaseManager.ActiveUser.GetCareerStat(t, isAuthentic)).ToArray();
		block.setUp(title, labels, values);
	}

	public void UpdateMultiplayerRating()
	{
		m_ratingLabel.text = "RATING " + DerbyNetwork.Instance.User.Rating;
	}
}
