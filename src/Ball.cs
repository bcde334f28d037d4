/// <summary>
/// Shows each home run on the loaded Hud, with no points and multiplier 1.
/// </summary>
public class Ball : BallBase
{
	protected override void OnHomeRun(HomeRunData homeRun, bool isRecord)
	{
		Hud hud = ScreenManager.GetLoadedScreen<Hud>("Hud");
		if (hud != null)
		{
			hud.ShowHomeRun(homeRun, 0, 0, 1, isRecord, true);
		}
	}
}
