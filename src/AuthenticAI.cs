/*
 * Runs a knockout home run derby. The user's batter and a random field from both leagues fill the
 * first round, computer batters are simulated with the same static hit model the live ball uses,
 * and the best of each league advance until the final leaves one champion. A caller drives it by
 * calling StartNextRound and SimulatePlayer, with StartHumanAtBat and EndHumanAtBat around the
 * user's turn. Each round goes from Blank to InProgress, then to WaitingToComplete, or to Complete
 * in the final. Rounds are kept in order, so final positions can be read back from them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ObjectPersistence;

public class AuthenticAI : MonoBehaviour
{
	/// <summary>
	/// Players per round, from first to final: the array's length is the number of rounds, the
	/// first entry sets the first field's size, and entry r+1 is how many advance from round r.
	/// </summary>
	[SerializeField] private int[] m_playersPerRound = { 8, 4, 2 };
	/// <summary>
	/// Pitch speed (mph) passed to the hit model for simulated at-bats.
	/// </summary>
	[SerializeField] private float m_pitchSpeed = 80f;

	private static AuthenticAI instance;

	private readonly List<DerbyRound> m_rounds = new List<DerbyRound>();
	private int m_currentRoundIndex;
	private bool m_derbyComplete;

	public static AuthenticAI Instance { get { return instance; } }

	public static int CurrentRoundNumber()
	{
		return instance.m_currentRoundIndex + 1;
	}

	public int CurrentRoundIndex { get { return m_currentRoundIndex; } }
	public int NumRounds { get { return m_playersPerRound.Length; } }
	public bool IsFinalRound { get { return m_currentRoundIndex == NumRounds - 1; } }
	public bool DerbyComplete { get { return m_derbyComplete; } }

	public bool IsUserAtBat
	{
		get
		{
			DerbyRound round = GetCurrentRound();
			// A negative m_homeRuns means the batter has not yet batted this round; a score of
			// zero or more means the turn is over.
			return round.m_roundState == DerbyRound.eRoundState.InProgress && IsUser(round.m_atBat) && round.m_atBat.m_homeRuns < 0;
		}
	}

	private void Awake()
	{
		instance = this;
		// The first round is built on wake, so GetCurrentRound has a round before any other call.
		StartDerby(ChooseField());
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private static bool IsUser(DerbyRound.PlayerInRound player)
	{
		return player != null && player.m_player.Id == DatabaseManager.ActiveUser.PlayerUsed;
	}

	// The user's batter and the computer's, in batting order: each league's batters together, in random order.
	private List<Player> ChooseField()
	{
		Player user = DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed);
		List<Player> field = new List<Player>();
		foreach (Team.eLeague league in new[] { Team.eLeague.National, Team.eLeague.American })
		{
			List<Player> group = DatabaseManager.PlayerDb.GetPlayersByLeague(league).Where(p => p.Id != user.Id).OrderBy(p => Random.value).ToList();
			// With 8 in the first round each league gets 4 places; the user's league draws 3
			// others and the user fills the fourth. A league with fewer players gives fewer.
			int count = m_playersPerRound[0] / 2 - (user.Team.League == league ? 1 : 0);
			group = group.Take(count).ToList();
			if (user.Team.League == league)
			{
				// The int Random.Range excludes its upper bound, so Count + 1 lets the user land
				// in any slot, including last.
				group.Insert(Random.Range(0, group.Count + 1), user);
			}
			field.AddRange(group);
		}
		return field;
	}

	public void StartDerby(List<Player> field)
	{
		m_rounds.Clear();
		m_currentRoundIndex = 0;
		m_derbyComplete = false;
		// With a single round there is no next entry, so one player advances.
		DerbyRound round = new DerbyRound(field, m_playersPerRound.Length > 1 ? m_playersPerRound[1] : 1);
		round.m_roundState = DerbyRound.eRoundState.Blank;
		m_rounds.Add(round);
	}

	public DerbyRound GetCurrentRound()
	{
		return m_rounds[m_currentRoundIndex];
	}

	public int GetRoundsLeftForPlayer(DerbyRound.PlayerInRound player)
	{
		// 1 while the player has yet to bat in the current round, else 0.
		return player.m_homeRuns < 0 ? 1 : 0;
	}

	// A blank round starts; a finished one gives way to the next round of those who advance.
	public void StartNextRound()
	{
		DerbyRound round = GetCurrentRound();
		if (round.m_roundState == DerbyRound.eRoundState.Blank)
		{
			round.m_roundState = DerbyRound.eRoundState.InProgress;
			return;
		}
		// A round still being played, or a finished final, is left as it is.
		if (round.m_roundState != DerbyRound.eRoundState.WaitingToComplete || IsFinalRound)
		{
			return;
		}
		List<Player> advancing = Advancing(round, false).Select(p => p.m_player).ToList();
		round.m_roundState = DerbyRound.eRoundState.Complete;
		// The index moves on before IsFinalRound is read again, so a new final round gets an
		// advance count of 1.
		++m_currentRoundIndex;
		DerbyRound next = new DerbyRound(advancing, IsFinalRound ? 1 : m_playersPerRound[m_currentRoundIndex + 1]);
		next.m_roundState = DerbyRound.eRoundState.Blank;
		m_rounds.Add(next);
	}

	// The next batter of the round comes up: the user's turn stops here (true); the computer's at-bat is simulated.
	public bool SimulatePlayer(out bool wasBatterSimmed)
	{
		wasBatterSimmed = false;
		DerbyRound round = GetCurrentRound();
		if (round.m_roundState != DerbyRound.eRoundState.InProgress)
		{
			return false;
		}
		// Batters go in field order; the first one who has not batted is up.
		DerbyRound.PlayerInRound next = round.m_players.FirstOrDefault(p => p.m_homeRuns < 0);
		if (next == null)
		{
			// Everyone has batted, so the round is closed here.
			CompleteRound(round);
			return false;
		}
		round.m_atBat = next;
		if (IsUser(next))
		{
			return true;
		}
		SimulateAtBat(next);
		wasBatterSimmed = true;
		if (round.m_players.All(p => p.m_homeRuns >= 0))
		{
			CompleteRound(round);
		}
		return false;
	}

	private void SimulateAtBat(DerbyRound.PlayerInRound batter)
	{
		// Swings until OutsPerRound outs. Each swing's timing and aim are normal samples with a
		// standard deviation of half the timing window and contact radius, so most swings land
		// inside them. A fair ball that reaches the fence at its yaw is a home run; anything else
		// is an out.
		int power = batter.m_player.Power, contact = batter.m_player.Contact, outs = 0, homeRuns = 0;
		float longest = 0f, exitVelocity, launchAngle, yaw, distance;
		int outsPerRound = GameManagerBase.Instance.OutsPerRound;
		while (outs < outsPerRound)
		{
			float timing = 0.5f * Gauss() * BallBase.TimingWindow(contact);
			Vector2 aim = 0.5f * new Vector2(Gauss(), Gauss()) * BallBase.ContactRadius(contact);
			if (BallBase.Hit(timing, aim, power, contact, m_pitchSpeed, batter.m_player.ShouldBatLeft, out exitVelocity, out launchAngle, out yaw, out distance)
				&& Mathf.Abs(yaw) <= BallBase.FOUL_ANGLE && distance >= BallBase.FenceDistance(yaw))
			{
				++homeRuns;
				longest = Mathf.Max(longest, distance);
			}
			else
			{
				++outs;
			}
		}
		++batter.m_attempts;
		batter.m_homeRuns = homeRuns;
		batter.m_longestHR = Mathf.RoundToInt(longest);
	}

	private static float Gauss()
	{
		// Box–Muller: turns two uniform values into one standard normal sample.
		return Mathf.Sqrt(-2f * Mathf.Log(1f - Random.value)) * Mathf.Cos(2f * Mathf.PI * Random.value);
	}

	public void StartHumanAtBat()
	{
		// Counts an attempt for the batter that SimulatePlayer put at bat.
		++GetCurrentRound().m_atBat.m_attempts;
	}

	// The user's round is over: its home runs go on the board.
	public void EndHumanAtBat(int homeRuns, int longestHR)
	{
		DerbyRound round = GetCurrentRound();
		DerbyRound.PlayerInRound user = round.m_players.Find(IsUser);
		// A score of zero or more marks the user as having batted.
		user.m_homeRuns = homeRuns;
		user.m_longestHR = longestHR;
		if (round.m_players.All(p => p.m_homeRuns >= 0))
		{
			CompleteRound(round);
		}
	}

	private void CompleteRound(DerbyRound round)
	{
		// In the final only the winner advances, so every other finalist is marked as out in the
		// final's round number, which is one-based.
		List<DerbyRound.PlayerInRound> advancing = Advancing(round, IsFinalRound);
		foreach (DerbyRound.PlayerInRound player in round.m_players.Where(p => !advancing.Contains(p)))
		{
			player.eliminated = true;
			player.m_eliminatedInRound = CurrentRoundNumber();
		}
		round.m_roundState = IsFinalRound ? DerbyRound.eRoundState.Complete : DerbyRound.eRoundState.WaitingToComplete;
		m_derbyComplete = IsFinalRound;
	}

	public static List<DerbyRound.PlayerInRound> Rank(DerbyRound round, bool isFinalRound)
	{
		List<DerbyRound.PlayerInRound> ranked = new List<DerbyRound.PlayerInRound>(round.m_players);
		// Sorts a copy, so the round's own batting order is kept; the order comes from the
		// players' CompareTo, given the round and whether it is the final.
		ranked.Sort((a, b) => a.CompareTo(b, round, isFinalRound));
		return ranked;
	}

	// Who goes on: the final's best; else the best half of the places from each league, the rest from the other.
	public static List<DerbyRound.PlayerInRound> Advancing(DerbyRound round, bool isFinalRound)
	{
		List<DerbyRound.PlayerInRound> ranked = Rank(round, isFinalRound);
		if (isFinalRound)
		{
			return ranked.Take(1).ToList();
		}
		// With 4 places, the best 2 from each league go, and a short league's missing places go to
		// the best of the rest. With 1 place, Max keeps one per league, so two advance because
		// Take of a negative count adds none.
		int perLeague = Mathf.Max(1, round.m_playersToAdvance / 2);
		List<DerbyRound.PlayerInRound> advancing = ranked.Where(p => p.m_player.Team.League == Team.eLeague.National).Take(perLeague)
			.Concat(ranked.Where(p => p.m_player.Team.League == Team.eLeague.American).Take(perLeague)).ToList();
		advancing.AddRange(ranked.Where(p => !advancing.Contains(p)).Take(round.m_playersToAdvance - advancing.Count));
		// Returned in ranked order, not grouped by league.
		return ranked.Where(advancing.Contains).ToList();
	}

	// 0 for the champion, 1 for the final's loser, 2 for those out in the round before, and so on; -1 if not in the derby.
	public int GetFinalPositionForPlayer(int playerId)
	{
		DerbyRound.PlayerInRound player = null;
		foreach (DerbyRound round in m_rounds)
		{
			// Later rounds override earlier ones, so the player's last round decides.
			player = round.m_players.Find(p => p.m_player.Id == playerId) ?? player;
		}
		if (player == null)
		{
			return -1;
		}
		if (!player.eliminated)
		{
			// A player never eliminated is champion only once the derby is complete; before that
			// there is no position.
			return m_derbyComplete ? 0 : -1;
		}
		// With 3 rounds, going out in round 3 (the final) gives 1, in round 2 gives 2, and in
		// round 1 gives 3.
		return NumRounds - player.m_eliminatedInRound + 1;
	}

	// The home runs the user must hit to pass the last of those advancing from the user's league so far.
	public int HomeRunsToAdvance()
	{
		DerbyRound round = GetCurrentRound();
		DerbyRound.PlayerInRound user = round.m_players.Find(IsUser);
		if (user == null)
		{
			return 0;
		}
		// With 4 places there are 2 per league. If league rivals who have batted hit 10, 7 and 5,
		// the second of them has 7, so the user needs 8. If fewer rivals have batted than there
		// are places, the answer is 0.
		int places = IsFinalRound ? 1 : Mathf.Max(1, round.m_playersToAdvance / 2);
		List<DerbyRound.PlayerInRound> rivals = round.m_players.Where(p => p != user && p.m_homeRuns >= 0
			&& (IsFinalRound || p.m_player.Team.League == user.m_player.Team.League)).OrderByDescending(p => p.m_homeRuns).ToList();
		return rivals.Count < places ? 0 : rivals[places - 1].m_homeRuns + 1;
	}
}
