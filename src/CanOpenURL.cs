using UnityEngine;
using System.Runtime.InteropServices;

public class CanOpenURL : MonoBehaviour {

#if UNITY_IPHONE && !UNITY_EDITOR
    [DllImport("__Internal")]
    private static extern bool _canOpenURL(string url);
#endif

	public static bool CanApplicationOpenURL (string url)
    {
#if UNITY_IPHONE && !UNITY_EDITOR
        return _canOpenURL(url);
#else
		return false;
#endif
	}

}
