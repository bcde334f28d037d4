/// <summary>
/// Connection states; their declared order gives them values 0 to 3.
/// </summary>
public enum LoginStatusType
{
	NOT_CONNECTED,
	CONNECTING,
	CONNECTED,
	JOINED
}
