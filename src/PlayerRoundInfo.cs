/*
 * Builds one player's per-round stats from a server object. In Authentic game mode the duration
 * and score keys are never read and both values are set to zero, while the home run fields are
 * read in every mode.
 */
using CYVERA;

public class PlayerRoundInfo {
	public int PlayerID { get; set; }
	public int GameID { get; set; }
	public int Round { get; set; }
	public int HrTotal { get; set; }
	public int HrStreak { get; set; }
	public float HrDistance { get; set; }
	public float GameDuration { get; set; }
	public int Score { get; set; }

	public static PlayerRoundInfo CreateFromSFSObject(Sfs2X.Entities.Data.ISFSObject sfsObject)
	{
		PlayerRoundInfo playerInfo = new PlayerRoundInfo();
		playerInfo.PlayerID = sfsObject.GetInt("player_id");
		playerInfo.GameID = sfsObject.GetInt("game_id");
		playerInfo.Round = sfsObject.GetInt("round");

		// The mode is checked when parsing, so the same reply gives a zero score if it is parsed
		// while Authentic is active.
		if( GameMode.GetGameMode() == eGameMode.Authentic )
		{
			playerInfo.GameDuration = 0f;
			playerInfo.Score = 0; // Actually doesn't count as a point during Authentic
		}
		else
		{
			playerInfo.GameDuration = sfsObject.GetFloat("game_duration");
			playerInfo.Score = sfsObject.GetInt("score");
		}

		playerInfo.HrTotal = sfsObject.GetInt("hr_total");
		playerInfo.HrStreak = sfsObject.GetInt("hr_streak");
		playerInfo.HrDistance = sfsObject.GetFloat("hr_distance");


		return playerInfo;
	}
}
