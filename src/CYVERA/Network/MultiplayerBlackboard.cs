/*
 * Static state shared across the multiplayer flow: the active game, its ID, a round duration that
 * starts at 120, and a time multiplier.
 */
namespace CYVERA.Network
{
	public static class MultiplayerBlackboard
	{
		public static Game ActiveGame { get; set; }
		public static int GameID { get; set; }
		public static float ActualRoundDuration = 120f;
		public static float TimeMultiplier = 1f;
	}
}
