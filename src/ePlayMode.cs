/// <summary>
/// Two play modes: SinglePlayer and MultiPlayer.
/// </summary>
public enum ePlayMode
{
    SinglePlayer,
    MultiPlayer
}
