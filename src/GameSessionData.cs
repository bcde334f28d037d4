/// <summary>
/// Plain record of a session's game mode, stadium and player id.
/// </summary>
public class GameSessionData
{
	public eGameMode GameMode;
	public int Stadium;
	public int PlayerId;
}
