/*
 * Holds fixed string identifiers for four leaderboards as static read-only fields, so every caller
 * reads the same value.
 */
using CYVERA.Network;

namespace CYVERA.Network {
	public static class ThirdPartyLeaderboardNames 
	{
		public static readonly string HomeRunTotal = "LEADERBOARD_ID_HOME_RUN_TOTAL";
		public static readonly string HomeRunStreak = "LEADERBOARD_ID_HOME_RUN_STREAK";
		public static readonly string HomeRunDistance = "LEADERBOARD_ID_HOME_RUN_DISTANCE";
		public static readonly string Wins = "LEADERBOARD_ID_WINS";
	}
}
