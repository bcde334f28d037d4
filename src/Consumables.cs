/// <summary>
/// Holds the two screen states: players or consumables.
/// </summary>
public static class Consumables
{
    public enum eScreenState
    {
        Players,
        Consumables
    }
}
