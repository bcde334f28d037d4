/*
 * The three states of a request: active, completed or cancelled.
 */
namespace CYVERA
{
	public enum RequestStatus
	{
		Active,
		Completed,
		Cancelled
	}
}
