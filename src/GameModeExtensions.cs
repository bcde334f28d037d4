/// <summary>
/// Maps the game-mode and play-mode enums to fixed English labels for display.
/// </summary>
public static class GameModeExtensions
{
    public static string DisplayString(this eGameMode gameMode)
    {
        switch(gameMode)
        {
        case eGameMode.Authentic:
            return "Authentic";
        case eGameMode.Arcade:
            return "Arcade";
        case eGameMode.Tutorial:
            return "Tutorial";
        case eGameMode.Onboarding:
            return "Onboarding";
        default:
            // HeadToHead, Unknown and any value not listed above all return "Unknown".
            return "Unknown";
        }
    }
    
    public static string DisplayString(this ePlayMode playMode)
    {
        switch(playMode)
        {
        case ePlayMode.MultiPlayer:
            return "Multiplayer";
        case ePlayMode.SinglePlayer:
            return "Single Player";
        default:
            return "Unknown";
        }
    }
}
