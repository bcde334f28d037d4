/*
 * Adds up coin and SeltaLor earnings over a game, then runs a results tally and pays the totals to
 * the active user. ResetInfo zeroes both totals and their labels, and IncreaseEarnings and
 * IncreaseSeltaLor add to them. StartResultTally then steps through each row and finally shows the
 * totals. AwardEarnings adds the same totals to the user, marks objectives and saves.
 */
using System;
using System.Collections;
using UnityEngine;

public class DerbyResultsPanel : MonoBehaviour, IResultsPanel
{
	[SerializeField] private ResultsRow m_placeRow;
	[SerializeField] private ResultsRow[] m_resultRows;
	[SerializeField] private DistanceRow m_distanceRow;
	[SerializeField] private ResultsRowBonusBalls m_bonusBallsRow;
	[SerializeField] private UILabel m_earningsCoinsLabel;
	[SerializeField] private UILabel m_earningsBucksLabel;

	/// <summary>
	/// Running totals. The labels show them only at the end of StartResultTally or as "0" after
	/// ResetInfo.
	/// </summary>
	private int m_earningsCoins;
	private int m_earningsSeltaLor;

	public void IncreaseEarnings(int earnings)
	{
		m_earningsCoins += earnings;
	}

	public void IncreaseSeltaLor(int earnings)
	{
		m_earningsSeltaLor += earnings;
	}

	public ResultsRow GetPlaceRow()
	{
		return m_placeRow;
	}

	public ResultsRow[] GetResultRows()
	{
		return m_resultRows;
	}

	public DistanceRow GetDistanceRow()
	{
		return m_distanceRow;
	}

	public void ResetInfo()
	{
		m_earningsCoins = 0;
		m_earningsSeltaLor = 0;
		m_earningsCoinsLabel.text = "0";
		m_earningsBucksLabel.text = "0";
	}

	/// <summary>
	/// Yielding on StartCoroutine waits for that row's update to finish, so rows update one after
	/// another: place, each result row, distance, bonus balls. The totals are formatted with group
	/// separators, so in an English culture 12345 shows as "12,345". The callback fires only after
	/// that.
	/// </summary>
	public IEnumerator StartResultTally(Action callback)
	{
		yield return StartCoroutine(m_placeRow.StartRowUpdate());
		foreach (ResultsRow row in m_resultRows)
		{
			yield return StartCoroutine(row.StartRowUpdate());
		}
		yield return StartCoroutine(m_distanceRow.StartRowUpdate());
		yield return StartCoroutine(m_bonusBallsRow.StartRowUpdate());
		m_earningsCoinsLabel.text = m_earningsCoins.ToString("N0");
		m_earningsBucksLabel.text = m_earningsSeltaLor.ToString("N0");
		callback();
	}

	/// <summary>
	/// Each call adds the totals again, because nothing here clears them. Objectives are marked
	/// with the game mode and the placed stat rounded to an integer, then single-game progress is
	/// reset before the user list is saved.
	/// </summary>
	public void AwardEarnings()
	{
		DatabaseManager.ActiveUser.Coins += m_earningsCoins;
		DatabaseManager.ActiveUser.SeltaLor += m_earningsSeltaLor;
		var completed = new System.Collections.Generic.List<ObjectPersistence.UserObjectiveProgress>();
		ObjectPersistence.ObjectivesManager.Instance.MarkGameplay(GameMode.GetGameMode(), ref completed);
		ObjectPersistence.ObjectivesManager.Instance.MarkDerbyPlace(Mathf.RoundToInt(StatsTracker.Instance.GetStat(StatsTracker.eStatType.Placed)), ref completed);
		ObjectPersistence.ObjectivesManager.Instance.ResetSingleGameProgress();
		DatabaseManager.UserDb.SaveList();
	}
}
