/*
 * Holds one player's results for one round of a game: home run total, streak and distance, outs,
 * placing, bye status and ball distance. Instances come from three factories: a zeroed placeholder
 * for given IDs, a parse of a server data object, and a copy of an existing instance. The parser
 * leaves the linked Player, Game, GameRound and PlayerGame objects for callers to assign
 * afterwards. Many counters can be set only by these factories. The Hr total and distance, the
 * Current values, HasViewedResult and BallDistance stay writable from outside.
 */
using CYVERA.Network;
using Sfs2X.Entities.Data;

public class PlayerGameRound {
	public PlayerGameRound() {
	}

	public int PlayerID { get; private set; }
	public int GameID { get; private set; }
	public int RoundID { get; private set; }

    public int ReplayCount { get; private set; }

	public int HrTotal { get; set; }
	public int HrStreak { get; private set; }
	public int HrDistance { get; set; }
	public int Outs { get; private set; }

	public int CurrentHrTotal { get; set; }
	public int CurrentHrStreak { get; set; }
	public int CurrentHrDistance { get; set; }

	public OnlinePlayer Player { get; set; }
	public Game Game { get; set; }
	public GameRound GameRound { get; set; }
	public PlayerGame PlayerGame { get; set; }

    public bool HasViewedResult { get; set; }

    public int BallDistance { get; set; }

    public bool HasBye { get; private set; }

    public int Placed { get; private set; }

    /// <summary>
    /// Builds a placeholder from the given IDs. Fields not set here, such as ReplayCount, Placed,
    /// the Current values and HasViewedResult, keep their type defaults. The linked objects stay
    /// unset.
    /// </summary>
    public static PlayerGameRound GetDummyPlayerGameRound(int playerID, int gameID, int roundID) {
        PlayerGameRound playerGameRound = new PlayerGameRound();

        playerGameRound.PlayerID = playerID;
        playerGameRound.RoundID = roundID;
        playerGameRound.GameID = gameID;
        playerGameRound.HrTotal = 0;
        playerGameRound.HrStreak = 0;
        playerGameRound.HrDistance = 0;
        playerGameRound.Outs = 0;
        playerGameRound.BallDistance = 0;
        playerGameRound.HasBye = false;

        return playerGameRound;
    }

	/// <summary>
	/// Maps each property from a fixed snake_case key. The two flags are read as booleans and every
	/// other value as an integer. The linked objects are not touched here.
	/// </summary>
	public static PlayerGameRound CreateFromSFSObject(ISFSObject sfsRep) {
		PlayerGameRound playerGameRound = new PlayerGameRound();

		playerGameRound.PlayerID = sfsRep.GetInt("player_id");
		playerGameRound.GameID = sfsRep.GetInt("game_id");
		playerGameRound.RoundID = sfsRep.GetInt("round_id");
        playerGameRound.ReplayCount = sfsRep.GetInt("replay_count");

		playerGameRound.HrTotal = sfsRep.GetInt("hr_total");
		playerGameRound.HrStreak = sfsRep.GetInt("hr_streak");
		playerGameRound.HrDistance = sfsRep.GetInt("hr_distance");
		playerGameRound.Outs = sfsRep.GetInt("outs");

		playerGameRound.CurrentHrTotal = sfsRep.GetInt("current_hr_total");
		playerGameRound.CurrentHrStreak = sfsRep.GetInt("current_hr_streak");
		playerGameRound.CurrentHrDistance = sfsRep.GetInt("current_hr_distance");

        playerGameRound.HasViewedResult = sfsRep.GetBool("has_viewed_result");

        playerGameRound.BallDistance = sfsRep.GetInt("ball_distance");

        playerGameRound.HasBye = sfsRep.GetBool("has_bye");

        playerGameRound.Placed = sfsRep.GetInt("placed");

		return playerGameRound;
	}

    /// <summary>
    /// Copies all fifteen value properties, including the privately set ones, along with the four
    /// linked-object properties. The linked objects are assigned as they are rather than being
    /// rebuilt.
    /// </summary>
    public static PlayerGameRound GetCopy(PlayerGameRound source) {
        PlayerGameRound playerGameRound = new PlayerGameRound();
        playerGameRound.PlayerID = source.PlayerID;
        playerGameRound.GameID = source.GameID;
        playerGameRound.RoundID = source.RoundID;
        playerGameRound.ReplayCount = source.ReplayCount;
        playerGameRound.HrTotal = source.HrTotal;
        playerGameRound.HrStreak = source.HrStreak;
        playerGameRound.HrDistance = source.HrDistance;
        playerGameRound.Outs = source.Outs;
        playerGameRound.CurrentHrTotal = source.CurrentHrTotal;
        playerGameRound.CurrentHrStreak = source.CurrentHrStreak;
        playerGameRound.CurrentHrDistance = source.CurrentHrDistance;
        playerGameRound.HasViewedResult = source.HasViewedResult;
        playerGameRound.BallDistance = source.BallDistance;
        playerGameRound.HasBye = source.HasBye;
        playerGameRound.Placed = source.Placed;
        playerGameRound.Player = source.Player;
        playerGameRound.Game = source.Game;
        playerGameRound.GameRound = source.GameRound;
        playerGameRound.PlayerGame = source.PlayerGame;
        return playerGameRound;
    }

}
