// Stand-in for the SmartFox client: a command for the server's extension, with its parameters.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
	public class ExtensionRequest : IRequest
	{
		public ExtensionRequest(string extCmd, ISFSObject parameters = null)
		{
			ExtCmd = extCmd; Parameters = parameters ?? new SFSObject();
		}
		public string ExtCmd { get; private set; }
		public ISFSObject Parameters { get; private set; }
	}
}
