/// <summary>
/// The two leaderboard kinds: Authentic and Arcade.
/// </summary>
public enum LeaderboardMode
{
	Authentic,
	Arcade
}
