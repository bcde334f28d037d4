/// <summary>
/// Two turn states, YourTurn and TheirTurn; the enum carries no other code.
/// </summary>
public enum SwipeState
{
	YourTurn,
	TheirTurn
}
