/*
 * One leaderboard row, read from a SmartFoxServer object whose snake_case keys map one to one onto
 * the properties.
 */
using Sfs2X.Entities.Data;

namespace CYVERA.Network
{
	public class LeaderboardRecord
	{
		public int Rank { get; set; }
		public int PlayerId { get; set; }
		public string PlayerName { get; set; }
		public int Wins { get; set; }
		public int BestHrTotal { get; set; }
		public int BestHrStreak { get; set; }
		public float BestHrDistance { get; set; }
		public int BestScore { get; set; }

		/// <summary>
		/// Reads each key with the getter for its stored type: the nickname as a UTF string, the
		/// best home-run distance as a float and all other fields as ints. Rank comes straight from
		/// the server and is not worked out here.
		/// </summary>
		public static LeaderboardRecord CreateFromSFSObject(ISFSObject sfsObject)
		{
			LeaderboardRecord record = new LeaderboardRecord();
			record.Rank = sfsObject.GetInt("rank");
			record.PlayerId = sfsObject.GetInt("player_id");
			record.PlayerName = sfsObject.GetUtfString("cyvera_nickname");
			record.Wins = sfsObject.GetInt("wins");
			record.BestHrTotal = sfsObject.GetInt("best_hr_total");
			record.BestHrStreak = sfsObject.GetInt("best_hr_streak");
			record.BestHrDistance = sfsObject.GetFloat("best_hr_distance");
			record.BestScore = sfsObject.GetInt("best_score");
			return record;
		}
	}
}
