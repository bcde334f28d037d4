// Stand-in for the Unity engine: the screen and device input. The host presses, moves and releases fingers
// (the first finger is also the mouse); Down/Up states last one frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323 }

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public partial struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static partial class Screen
	{
		public static int width { get; set; } = 1334;
		public static int height { get; set; } = 750;
		public static float dpi { get; set; } = 326f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; }
		/// <summary>
		/// The fullscreen argument is ignored here; Unity also switches full-screen mode.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public static partial class Input
	{
		private static readonly List<Touch> fingers = new List<Touch>();
		private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		private static int changedFrame = -1;

		public static Vector3 mousePosition { get; private set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount { get { return fingers.Count; } }
		public static Touch[] touches { get { return fingers.ToArray(); } }
		public static Touch GetTouch(int index) { return fingers[index]; }
		public static string[] GetJoystickNames() { return new string[0]; }

		private static bool ThisFrame { get { return changedFrame == Time.frameCount; } }

		public static bool GetMouseButton(int button) { return button == 0 && fingers.Any(f => f.fingerId == 0 && f.phase != TouchPhase.Ended); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && ThisFrame && fingers.Any(f => f.fingerId == 0 && f.phase == TouchPhase.Began); }
		public static bool GetMouseButtonUp(int button) { return button == 0 && ThisFrame && fingers.Any(f => f.fingerId == 0 && f.phase == TouchPhase.Ended); }
		public static bool GetKeyDown(KeyCode key) { return ThisFrame && keysDown.Contains(key); }
		public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
		/// <summary>
		/// Key releases are never reported here, so this is always false; in Unity it is true on
		/// the frame the key is let go.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return false; }
		/// <summary>
		/// Every axis reads 0 here, unlike Unity, which reads the Input Manager's axes and throws
		/// for a name not set up there.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }

		/// <summary>The host's part: a finger touches, moves or leaves the screen during the next frame.</summary>
		public static void Finger(int id, Vector2 position, TouchPhase phase)
		{
			fingers.RemoveAll(f => f.phase == TouchPhase.Ended || f.phase == TouchPhase.Canceled);
			int i = fingers.FindIndex(f => f.fingerId == id);
			Vector2 last = i >= 0 ? fingers[i].position : position;
			var touch = new Touch { fingerId = id, position = position, deltaPosition = position - last, deltaTime = Time.deltaTime, tapCount = 1, phase = phase };
			if (i >= 0) fingers[i] = touch; else fingers.Add(touch);
			if (id == 0) mousePosition = position;
			changedFrame = Time.frameCount + 1;
		}

		/// <summary>The host's part: a key is pressed during the next frame.</summary>
		public static void Key(KeyCode key) { keysDown.Clear(); keysDown.Add(key); changedFrame = Time.frameCount + 1; }

		internal static void EndFrame()
		{
			if (changedFrame > Time.frameCount) return;
			keysDown.Clear();
			fingers.RemoveAll(f => f.phase == TouchPhase.Ended || f.phase == TouchPhase.Canceled);
			for (int i = 0; i < fingers.Count; i++) { Touch t = fingers[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; fingers[i] = t; }
		}
	}
}
