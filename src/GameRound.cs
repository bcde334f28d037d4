/*
 * Holds one game round, filled from a server data object by a factory that alone sets most of its
 * properties.
 */
using CYVERA.Network;
using Sfs2X.Entities.Data;

public class GameRound
{
	public GameRound() {
	}

	public int ID { get; private set; }
	public int GameID { get; private set; }
	public long EndTime { get; private set; }
	public int RoundNumber { get; private set; }
	public int SecondsRemaining { get; set; }

	/// <summary>
	/// A round counts as completed only once the remaining seconds drop below zero, so a value of
	/// exactly 0 still reads as in progress.
	/// </summary>
	public bool IsCompleted {
		get { return SecondsRemaining < 0; }
	}

	public Game Game { get; set; }

	public static GameRound CreateFromSFSObject(ISFSObject sfsRep) {
		GameRound game = new GameRound();

		game.ID = sfsRep.GetInt("id");
		game.GameID = sfsRep.GetInt("game_id");
		game.EndTime = sfsRep.GetLong("end_time");
		game.RoundNumber = sfsRep.GetInt("round_number");
		game.SecondsRemaining = sfsRep.GetInt("seconds_remaining");

		return game;
	}
}
