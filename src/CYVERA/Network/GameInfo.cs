/*
 * Describes one multiplayer game between the user and an opponent.
 */
namespace CYVERA.Network
{
	public class GameInfo
	{
		public int GameID { get; set; }
		public eGameMode GameMode { get; set; }
		public int TurnID { get; set; }
		public bool IsGameCompleteForOpponent { get; set; }
		public OnlinePlayer User { get; set; }
		public OnlinePlayer Opponent { get; set; }

		/// <summary>
		/// These shortcuts read through User and Opponent, so they throw if either has not been
		/// set.
		/// </summary>
		public int UserID { get { return User.ID; } }
		public string UserName { get { return User.CyveraNickname; } }
		public string OpponentName { get { return Opponent.CyveraNickname; } }
	}
}
