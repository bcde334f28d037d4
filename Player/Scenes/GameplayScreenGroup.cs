// GameplayScreenGroup: the screens of a game besides the Hud - the derby's board, the arcade summary and the
// objectives drop-down - loaded in place of the front end's.
public static partial class Scenes
{
	private static void GameplayScreenGroup()
	{
		BuildGameScreens("GameplayScreenGroup");
		AddScreen("ObjectivesDropDown", "ObjectivesDropDown");
	}
}
