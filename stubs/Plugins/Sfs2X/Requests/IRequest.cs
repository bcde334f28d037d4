// Stand-in for the SmartFox client: a request the client sends to the server.
namespace Sfs2X.Requests
{
	public interface IRequest { }
}
