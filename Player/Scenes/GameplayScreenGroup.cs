// GameplayScreenGroup: the screens of a game (results, objectives drop-down), loaded in place of the front end's.
public static partial class Scenes
{
	private static void GameplayScreenGroup()
	{
		foreach (string name in new[] { "RoundResults", "DerbyResults", "ResultScreen", "PostGameArcade", "HeadToHeadResults", "ObjectivesDropDown" })
			AddScreen(name, name);
		AddScreen("CoinsEarned", "ScreenBaseTemplate");
	}
}
