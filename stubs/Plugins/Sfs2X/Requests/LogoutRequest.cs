// Stand-in for the SmartFox client: logs the user out of the zone (the connection stays).
namespace Sfs2X.Requests
{
	public class LogoutRequest : IRequest { }
}
