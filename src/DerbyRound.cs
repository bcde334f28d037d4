/*
 * Holds one round of a home-run derby. Each player gets a batting order taken from the input list,
 * `m_atBat` starts at the first player, and the round records how many players advance.
 * `PlayerInRound.CompareTo` gives the ranking order, and `Print` writes each player's tally to the
 * console.
 */
using System;
using System.Collections.Generic;
using ObjectPersistence;

public class DerbyRound
{
	public class PlayerInRound
	{
		public readonly int m_battingOrder;

		public readonly Player m_player;

		public int m_attempts;

		/// <summary>
		/// A value of -1 means the player has no score yet, so it ranks below any real home-run
		/// count.
		/// </summary>
		public int m_homeRuns = -1;

		public int m_longestHR;

		public bool eliminated;

		public int m_eliminatedInRound;

		public PlayerInRound(Player player, int battingOrder)
		{
			m_player = player;
			m_battingOrder = battingOrder;
		}

		/// <summary>
		/// A negative result puts this player first. Outside the final round, National League
		/// players go before American League ones; after that the order is more home runs, then a
		/// longer longest home run, then the active user's player, then the lower batting order.
		/// For example, 5 vs 3 home runs returns -1. The method returns 0 when compared with itself
		/// or with a non-`PlayerInRound`.
		/// </summary>
		public int CompareTo(object o, DerbyRound round, bool isFinalRound)
		{
			if (this != o as PlayerInRound && o is PlayerInRound playerInRound)
			{
				if (!isFinalRound)
				{
					if (m_player.Team.League == Team.eLeague.National && playerInRound.m_player.Team.League == Team.eLeague.American)
					{
						return -1;
					}
					if (m_player.Team.League == Team.eLeague.American && playerInRound.m_player.Team.League == Team.eLeague.National)
					{
						return 1;
					}
				}
				if (m_homeRuns < playerInRound.m_homeRuns)
				{
					return 1;
				}
				if (m_homeRuns > playerInRound.m_homeRuns)
				{
					return -1;
				}
				if (m_homeRuns == playerInRound.m_homeRuns)
				{
					if (m_longestHR < playerInRound.m_longestHR)
					{
						return 1;
					}
					if (m_longestHR > playerInRound.m_longestHR)
					{
						return -1;
					}
					if (m_longestHR == playerInRound.m_longestHR)
					{
						// The active user's player wins a full tie only once it has a score.
						if (m_player.Id == DatabaseManager.ActiveUser.PlayerUsed && m_homeRuns != -1)
						{
							return -1;
						}
						if (playerInRound.m_player.Id == DatabaseManager.ActiveUser.PlayerUsed && playerInRound.m_homeRuns != -1)
						{
							return 1;
						}
					}
				}
				if (m_battingOrder > playerInRound.m_battingOrder)
				{
					return 1;
				}
				if (m_battingOrder < playerInRound.m_battingOrder)
				{
					return -1;
				}
			}
			return 0;
		}
	}

	public enum eRoundState
	{
		Blank,
		NotStarted,
		InProgress,
		WaitingToComplete,
		Complete
	}

	public readonly int m_playersToAdvance;

	public PlayerInRound m_atBat;

	public eRoundState m_roundState;

	public List<PlayerInRound> m_players = new List<PlayerInRound>();

	public DerbyRound(List<Player> players, int playersToAdvance)
	{
		// Batting order starts at 0 and follows the order of the input list.
		int battingOrder = 0;
		// A null list leaves the round empty and `m_atBat` null.
		if (players != null)
		{
			foreach (Player player in players)
			{
				m_players.Add(new PlayerInRound(player, battingOrder++));
			}
			if (m_players.Count > 0)
			{
				m_atBat = m_players[0];
			}
		}
		m_playersToAdvance = playersToAdvance;
	}

	public List<PlayerInRound> GetPlayers()
	{
		return m_players;
	}

	public void Print()
	{
		foreach (PlayerInRound player in m_players)
		{
			Console.WriteLine($"{player.m_player.Name} {player.m_player.Id} ({player.m_homeRuns})");
		}
	}
}
