// Entry points into stadium selection (the pregame screen's stadium list or one stadium's preview).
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
