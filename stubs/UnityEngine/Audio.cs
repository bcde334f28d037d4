// Stand-in for the Unity engine: audio clips, sources and listeners. They keep what they are given and play nothing.
namespace UnityEngine
{
	public partial class AudioClip : Object
	{
		public float length { get; set; }
		public int frequency { get; set; } = 44100;
		public int channels { get; set; } = 2;
	}

	public partial class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public bool isPlaying { get; private set; }

		/// <summary>Nothing sounds: the source only records that it plays its clip.</summary>
		public void Play() { isPlaying = clip != null; time = 0f; }
		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) { }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; time = 0f; }
	}

	public partial class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
