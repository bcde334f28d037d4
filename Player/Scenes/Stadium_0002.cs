// The bundle stadium_0002: stadium 2's root and what it turns on as it loads.
public static partial class Scenes
{
	private static void Stadium_0002() { Stadium(2); }
}
