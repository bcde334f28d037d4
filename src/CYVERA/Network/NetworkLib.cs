/*
 * Holds the two result states, Ok and Error, that PlayerMessagesResponse reports.
 */
namespace CYVERA.Network
{
	public static class NetworkLib
	{
		public enum ResultStatus
		{
			Ok,
			Error
		}
	}
}
