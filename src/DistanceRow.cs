/*
 * Shows the distance hit this game and the user's level, and feeds that distance into the level
 * system when the results tally reaches this row.
 */
using System.Collections;
using UnityEngine;

public class DistanceRow : MonoBehaviour
{
	[SerializeField] private UILabel m_distanceLabel;
	[SerializeField] private UILabel m_levelLabel;
	[SerializeField] private UILabel m_levelUpRewardLabel;

	public void ResetInfo()
	{
		m_distanceLabel.text = "0 FT";
		m_levelLabel.text = "LEVEL " + LevelManager.Instance.CurrentLevel;
		m_levelUpRewardLabel.text = string.Empty;
	}

	public void SetLevelUpReward(int reward)
	{
		// A reward of zero or less blanks the label rather than showing "LEVEL UP +0".
		m_levelUpRewardLabel.text = reward > 0 ? "LEVEL UP +" + reward : string.Empty;
	}

	public IEnumerator StartRowUpdate()
	{
		// The distance is rounded once and used both for the level increment and for the label.
		// Each call adds it to the level system again.
		int distance = Mathf.RoundToInt(StatsTracker.Instance.GetStat(StatsTracker.eStatType.TotalDistance));
		int levelsGained, rewards;
		LevelManager.Instance.IncrementDistance(distance, out levelsGained, out rewards);
		m_distanceLabel.text = distance.ToString("N0") + " FT";
		m_levelLabel.text = "LEVEL " + LevelManager.Instance.CurrentLevel;
		SetLevelUpReward(rewards);
		// The half-second pause sets the pace of the tally before the next row starts.
		yield return new WaitForSeconds(0.5f);
	}
}
