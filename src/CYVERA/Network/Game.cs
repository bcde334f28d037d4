/*
 * Minimal record of a multiplayer game's current round number and whether it has finished.
 */
namespace CYVERA.Network
{
	public class Game
	{
		public int CurrentRoundNumber { get; set; }
		public bool IsCompleted { get; set; }
	}
}
