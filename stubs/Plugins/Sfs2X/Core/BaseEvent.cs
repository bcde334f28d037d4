// Stand-in for the SmartFox client: an event with its type and parameters, and the listener delegate.
using System.Collections.Generic;

namespace Sfs2X.Core
{
	public delegate void EventListenerDelegate(BaseEvent evt);

	public class BaseEvent
	{
		public BaseEvent(string type, Dictionary<string, object> args = null)
		{
			Type = type;
			Params = args ?? new Dictionary<string, object>();
		}
		public string Type { get; private set; }
		public IDictionary<string, object> Params { get; private set; }
		public object Target { get; set; }
		public override string ToString() { return Type + " " + string.Join(", ", Params); }
	}
}
