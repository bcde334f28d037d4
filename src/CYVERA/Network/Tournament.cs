/*
 * A tournament's ID, state, start and end times, and the user's rank among all players, together
 * with the reward-tier maths. Each tier covers the ranks up to a percentage cutoff of
 * TotalPlayers. The cutoffs are read from the RewardTierThresholds enum member that has the same
 * name as the tier.
 */
using System;
using System.Globalization;
using Sfs2X.Entities.Data;

namespace CYVERA.Network
{
	public class Tournament
	{
		public enum TournamentStatus
		{
			Active,
			Completed,
			Collected,
		}

		public int TournamentId { get; set; }
		public TournamentStatus Status { get; set; }
		public DateTime DateStart { get; set; }
		public DateTime DateEnd { get; set; }
		public int UserRank { get; set; }
		public int TotalPlayers { get; set; }

		public TimeSpan TotalTime
		{
			get { return DateEnd - DateStart; }
		}

		public double SecondsRemaining
		{
			// Clamped at zero once DateEnd has passed; it compares against UtcNow, so DateEnd is
			// treated as UTC.
			get { return Math.Max(0, (DateEnd - DateTime.UtcNow).TotalSeconds); }
		}

		public TournamentPlayer.RewardTier GetRewardTierForRank(int rank)
		{
			// Returns the first tier whose cutoff reaches the rank; ranks past Tier07's cutoff
			// fall through to Tier08.
			for (TournamentPlayer.RewardTier tier = TournamentPlayer.RewardTier.Tier01; tier < TournamentPlayer.RewardTier.Tier08; tier++)
			{
				if (rank <= GetRankRangeEnd(tier))
				{
					return tier;
				}
			}
			return TournamentPlayer.RewardTier.Tier08;
		}

		public int GetRankRangeStart(TournamentPlayer.RewardTier tier)
		{
			// Each tier starts one after the previous tier's end, so the ranges follow on from
			// each other with no gaps.
			return tier == TournamentPlayer.RewardTier.Tier01 ? 1 : GetRankRangeEnd(tier - 1) + 1;
		}

		public int GetRankRangeEnd(TournamentPlayer.RewardTier tier)
		{
			// Enum.Parse throws if the threshold enum has no member named like the tier.
			int threshold = (int)Enum.Parse(typeof(TournamentPlayer.RewardTierThresholds), tier.ToString());
			// Integer division rounds down; with 250 players and a threshold of 10, the end is
			// 2500 / 100 = 25.
			return TotalPlayers * threshold / 100;
		}

		public int GetTotalPlayersInRewardTier(TournamentPlayer.RewardTier tier)
		{
			// When two neighbouring tiers round to the same end, for example with very few
			// players, the later tier counts 0 players.
			return Math.Max(0, GetRankRangeEnd(tier) - GetRankRangeStart(tier) + 1);
		}

		public static Tournament CreateFromSFSObject(ISFSObject sfsObject)
		{
			Tournament tournament = new Tournament();
			tournament.TournamentId = sfsObject.GetInt("tournament_id");
			// Status is cast from the raw int with no range check: 0 is Active, 1 is Completed and
			// 2 is Collected.
			tournament.Status = (TournamentStatus)sfsObject.GetInt("status");
			tournament.DateStart = DateTime.Parse(sfsObject.GetUtfString("date_start"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			tournament.DateEnd = DateTime.Parse(sfsObject.GetUtfString("date_end"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			tournament.UserRank = sfsObject.GetInt("user_rank");
			tournament.TotalPlayers = sfsObject.GetInt("total_players");
			return tournament;
		}
	}
}
