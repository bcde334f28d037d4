// GameplayScreenGroup: the screens of a game besides the Hud - the derby's board, the arcade summary, the
// multiplayer results and the objectives drop-down - loaded in place of the front end's.
public static partial class Scenes
{
	private static void GameplayScreenGroup()
	{
		BuildGameScreens("GameplayScreenGroup");
		foreach (string name in new[] { "HeadToHeadResults", "ObjectivesDropDown" })
			AddScreen(name, name);
		BuildNetScreens("GameplayScreenGroup");
	}
}
