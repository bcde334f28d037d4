// Stand-in for the SmartFox client: logs into a zone with a user name, password and extra parameters.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
	public class LoginRequest : IRequest
	{
		public LoginRequest(string userName, string password = "", string zoneName = null, ISFSObject parameters = null)
		{
			UserName = userName; Password = password; ZoneName = zoneName; Parameters = parameters;
		}
		public string UserName { get; private set; }
		public string Password { get; private set; }
		public string ZoneName { get; private set; }
		public ISFSObject Parameters { get; private set; }
	}
}
