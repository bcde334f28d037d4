// Stand-in for the Unity engine: the device - fixed plain hardware values, the movie player (logs what it was asked to play) and the download cache (keeps nothing).
namespace UnityEngine
{
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static partial class SystemInfo
	{
		/// <summary>
		/// Every SystemInfo property here returns a fixed value, unlike Unity, which reports the
		/// hardware of the device the player runs on.
		/// </summary>
		public static string deviceModel { get { return "Stand-in Phone"; } }
		public static string deviceName { get { return "stand-in"; } }
		public static string deviceUniqueIdentifier { get { return "00000000-stand-in-device"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
		public static int processorCount { get { return 8; } }
		public static string processorType { get { return "ARM64 FP ASIMD AES"; } }
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		public static string graphicsDeviceVendor { get { return "Stand-in"; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return "OpenGL ES 3.2"; } }
		public static int graphicsMemorySize { get { return 2048; } }
		public static int graphicsPixelFillrate { get { return -1; } }
		public static int graphicsShaderLevel { get { return 45; } }
		public static int supportedRenderTargetCount { get { return 8; } }
		public static bool supports3DTextures { get { return true; } }
		public static bool supportsAccelerometer { get { return true; } }
		public static bool supportsComputeShaders { get { return true; } }
		public static bool supportsGyroscope { get { return true; } }
		public static bool supportsImageEffects { get { return true; } }
		public static bool supportsInstancing { get { return true; } }
		public static bool supportsLocationService { get { return false; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static bool supportsShadows { get { return true; } }
		public static bool supportsVertexPrograms { get { return true; } }
		public static bool supportsVibration { get { return true; } }

		/// <summary>
		/// Here only ARGBFloat is reported as unsupported, whatever the device; Unity asks the
		/// graphics device about each format.
		/// </summary>
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return format != RenderTextureFormat.ARGBFloat; }
	}

	public static partial class Handheld
	{
		/// <summary>The device stand-in shows no video: it logs the movie it was asked to play.</summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: " + path + " (" + controlMode + ", " + scalingMode + ")");
			return true;
		}
	}

	public static partial class Caching
	{
		public static bool ClearCache() { return true; }

		/// <summary>Nothing is kept in the stand-in's download cache.</summary>
		public static bool IsVersionCached(string url, int version) { return false; }
	}
}
