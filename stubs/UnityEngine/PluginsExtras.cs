// Stand-in for the Unity engine: the engine types the plug-in stand-ins name (AudioClip, WWW), declared partial so the engine's own parts add their members.
namespace UnityEngine
{
	public partial class AudioClip : Object { }
	public partial class WWW { }
}
