/*
 * Record with a single integer, CyveraPlayerUsed, for a player's game.
 */
namespace CYVERA.Network
{
	public class PlayerGame
	{
		public int CyveraPlayerUsed { get; set; }
	}
}
