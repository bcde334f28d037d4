// Stand-in for the SmartFox client: the event names a game client listens to.
using System.Collections.Generic;

namespace Sfs2X.Core
{
	public class SFSEvent : BaseEvent
	{
		public const string CONNECTION = "connection";
		public const string CONNECTION_LOST = "connectionLost";
		public const string LOGIN = "login";
		public const string LOGIN_ERROR = "loginError";
		public const string LOGOUT = "logout";
		public const string EXTENSION_RESPONSE = "extensionResponse";

		public SFSEvent(string type, Dictionary<string, object> args = null) : base(type, args) { }
	}
}
