namespace CYVERA
{
	/// <summary>
	/// A reply of the game server, parsed from the extension response it came in.
	/// </summary>
	public interface IServerResponse
	{
		ResponseStatus Status { get; set; }
	}
}
