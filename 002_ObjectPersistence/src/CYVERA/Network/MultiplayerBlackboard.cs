namespace CYVERA.Network
{
	/// <summary>
	/// What the screens of a multiplayer game share while it runs.
	/// </summary>
	public static class MultiplayerBlackboard
	{
		public static Game ActiveGame { get; set; }
		public static int GameID { get; set; }
		public static float ActualRoundDuration = 120f;
		public static float TimeMultiplier = 1f;
	}
}
