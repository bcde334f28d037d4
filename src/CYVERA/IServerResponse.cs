/*
 * Lets server response types share a single success or failure status.
 */
namespace CYVERA
{
	public interface IServerResponse
	{
		ResponseStatus Status { get; set; }
	}
}
