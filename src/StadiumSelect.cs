/// <summary>
/// Static shortcuts: Show opens the PregameUI screen, and the other forwards a stadium id to
/// PregameUI.
/// </summary>
public static class StadiumSelect
{
    public static void Show()
    {
        ScreenManager.ShowScreen("PregameUI", false);
    }

    public static void GoDirectlyToStadium(int stadiumId)
    {
        PregameUI.GoDirectlyToStadium(stadiumId);
    }
}
