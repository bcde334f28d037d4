// Stand-in for the Unity engine: immediate-mode GUI. Nothing is drawn; each frame's calls are kept for the host's `look`.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public static partial class GUI
	{
		private static readonly List<string> frame = new List<string>();

		/// <summary>What the last frame's OnGUI calls drew.</summary>
		public static IReadOnlyList<string> Drawn { get { return frame; } }

		internal static void BeginFrame() { frame.Clear(); }

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			frame.Add("texture '" + (image == null ? "none" : image.name) + "' " + position + " " + scaleMode);
		}

		public static void Label(Rect position, string text) { frame.Add("label '" + text + "' " + position); }

		public static void Box(Rect position, string text) { frame.Add("box '" + text + "' " + position); }

		public static bool Button(Rect position, string text) { frame.Add("button '" + text + "' " + position); return false; }

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			frame.Add("slider " + value + " " + position);
			return value;
		}
	}
}
