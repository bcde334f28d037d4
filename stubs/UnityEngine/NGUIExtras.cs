// Stand-in for the Unity engine: the types NGUI's stand-in needs before the engine holds them (Camera, Collider.enabled, FontStyle).
namespace UnityEngine
{
	public partial class Camera : Behaviour { }

	public partial class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}
