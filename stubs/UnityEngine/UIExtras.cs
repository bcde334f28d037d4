// Stand-in for the Unity engine: the types the game's UI framework needs that the engine core does not hold (AudioListener).
namespace UnityEngine
{
	public partial class AudioListener : Behaviour { }
}
