// The bundle stadium_0001: stadium 1's root and what it turns on as it loads.
public static partial class Scenes
{
	private static void Stadium_0001() { Stadium(1); }
}
