// Stand-in for the SmartFox client: connection settings (no config file; the caller fills them).
namespace Sfs2X.Util
{
	public class ConfigData
	{
		public string Host = "127.0.0.1";
		public int Port = 9933;
		public string Zone;
		public bool Debug;
	}
}
