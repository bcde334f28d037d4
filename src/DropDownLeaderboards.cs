/*
 * Drop-down that lists the authentic and arcade leaderboards. The static Show and Hide act on the
 * instance stored by the latest Awake, and do nothing if none has awoken. Show activates the panel
 * and sends two leaderboard requests. Each reply rebuilds its own grid of rows from a prefab.
 */
using System.Collections.Generic;
using CYVERA.Network;
using UnityEngine;

public class DropDownLeaderboards : MonoBehaviour
{
	private static DropDownLeaderboards instance;

	[SerializeField] private UIGrid m_authenticGrid;
	[SerializeField] private UIGrid m_arcadeGrid;
	[SerializeField] private LeaderboardResultRow m_authenticRowPrefab;
	[SerializeField] private LeaderboardResultRowArcade m_arcadeRowPrefab;

	private void Awake()
	{
		instance = this;
	}

	public static void Show()
	{
		if (instance == null)
			return;
		instance.gameObject.SetActive(true);
		// The two requests are independent, and each callback fills only its own grid whenever its
		// reply arrives.
		DerbyNetwork.Instance.GetLeaderboard(LeaderboardMode.Authentic, records => instance.Fill(instance.m_authenticGrid, instance.m_authenticRowPrefab, records));
		DerbyNetwork.Instance.GetLeaderboard(LeaderboardMode.Arcade, records => instance.Fill(instance.m_arcadeGrid, instance.m_arcadeRowPrefab, records));
	}

	public static void Hide()
	{
		if (instance != null)
			instance.gameObject.SetActive(false);
	}

	/// <summary>
	/// Removes the grid's old rows, adds one activated copy of the prefab per record, and
	/// highlights the row whose player name equals the active user's username. It then repositions
	/// the grid so the new rows are laid out. An empty record list leaves the grid empty.
	/// </summary>
	private void Fill(UIGrid grid, ILeaderboardResultRow prefab, List<LeaderboardRecord> records)
	{
		foreach (Transform row in grid.transform)
			NGUITools.Destroy(row.gameObject);
		foreach (LeaderboardRecord record in records)
		{
			ILeaderboardResultRow row = NGUITools.AddChild(grid.gameObject, prefab.gameObject).GetComponent<ILeaderboardResultRow>();
			row.gameObject.SetActive(true);
			row.Record = record;
			if (record.PlayerName == DatabaseManager.ActiveUser.Username)
				row.SetCurrentUser();
		}
		grid.Reposition();
	}
}
