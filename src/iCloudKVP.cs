/*
	iCloud Key-Value Pair Support

	https://developer.apple.com/documentation/foundation/nsubiquitouskeyvaluestore
	
*/

using System.Runtime.InteropServices;

public static class iCloudKVP
{
#if UNITY_IOS && !UNITY_EDITOR
	[DllImport("__Internal")]
	private static extern void iCloudKV_Synchronize ();
	
	[DllImport("__Internal")]
	private static extern void iCloudKV_SetInt(string key, int value);

	[DllImport("__Internal")]
	private static extern void iCloudKV_SetFloat(string key, float value);

	[DllImport("__Internal")]
	private static extern void iCloudKV_SetString(string key, string value);

	[DllImport("__Internal")]
	private static extern int iCloudKV_GetInt(string key);

	[DllImport("__Internal")]
	private static extern float iCloudKV_GetFloat(string key);

	[DllImport("__Internal")]
	private static extern string iCloudKV_GetString(string key);

	[DllImport("__Internal")]
	private static extern void iCloudKV_Reset();

#else
    private static void iCloudKV_Synchronize() { }

    private static void iCloudKV_SetInt(string key, int value) { }

    private static void iCloudKV_SetFloat(string key, float value) { }

    private static void iCloudKV_SetString(string key, string value) { }

    private static int iCloudKV_GetInt(string key) { return default(int); }

    private static float iCloudKV_GetFloat(string key) { return default(float); }

    private static string iCloudKV_GetString(string key) { return default(string); }

    private static void iCloudKV_Reset() { }
#endif

    public static void Init()
	{
		iCloudKV_Synchronize ();
	}
    
    public static int GetInt( string key )
	{
		return iCloudKV_GetInt (key);
	}

	public static float GetFloat( string key )
	{
		return iCloudKV_GetFloat (key);
	}

	public static string GetString( string key )
	{
		return iCloudKV_GetString (key);
	}


	public static void SetInt( string key, int value )
	{
		iCloudKV_SetInt (key, value);
	}

	public static void SetFloat( string key, float value )
	{
		iCloudKV_SetFloat (key, value);
	}

	public static void SetString( string key, string value )
	{
		iCloudKV_SetString (key, value);
	}

}
