// Stand-in for the AppsFlyer SDK: logs what it is sent and reaches no server.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key) { Debug.Log("AppsFlyer.setAppsFlyerKey: " + key); }
	public static void setAppID(string appID) { Debug.Log("AppsFlyer.setAppID: " + appID); }
	public static void init(string devKey, string callbackObject) { Debug.Log("AppsFlyer.init: " + devKey + ", callbacks on " + callbackObject); }
	public static void createValidateInAppListener(string aObject, string callbackMethod, string callbackFailedMethod)
	{
		Debug.Log("AppsFlyer.createValidateInAppListener: " + aObject + "." + callbackMethod + " / " + callbackFailedMethod);
	}
	public static void getConversionData() { Debug.Log("AppsFlyer.getConversionData"); }
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Debug.Log("AppsFlyer.trackRichEvent: " + eventName + (eventValues == null ? "" : " {" + string.Join(", ", eventValues.Select(kv => kv.Key + "=" + kv.Value)) + "}"));
	}
}

// Receives the SDK's callbacks (none arrive here: no server is reached).
public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
}
