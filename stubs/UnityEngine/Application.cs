// Stand-in for the Unity engine: the application (data folders from settings, URLs, quit, log events).
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum SystemLanguage { English = 10, Unknown = 43 }

	public static partial class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		/// <summary>
		/// The stack trace passed to listeners is always empty, unlike Unity, which passes the
		/// trace of the logged call.
		/// </summary>
		internal static void Logged(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }

		/// <summary>The save folder: the HRD_DATA_PATH setting, else a folder in the user's local application data.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("HRD_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HomeRunDerby");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static string temporaryCachePath { get { string p = Path.Combine(persistentDataPath, "Cache"); Directory.CreateDirectory(p); return p; } }
		/// <summary>
		/// These are fixed answers: the stub always reports an Android mobile player and never the
		/// editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string version { get { return "1.0.0"; } }
		public static string unityVersion { get { return "2018.4.0f1"; } }
		public static string identifier { get { return "com.cyvera.homerunderby"; } }
		public static int targetFrameRate { get; set; } = 30;
		public static bool runInBackground { get; set; }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>The device stand-in opens no browser: it logs the URL it was asked to open.</summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static void Quit() { PlayerLoop.Quit(); }
	}
}
