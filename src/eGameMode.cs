/// <summary>
/// Eight game-mode values, Any and Unknown among them.
/// </summary>
public enum eGameMode
{
    Arcade,
    Authentic,
    Live,
    Tutorial,
    Onboarding,
    HeadToHead,
    Any,
    Unknown
}
