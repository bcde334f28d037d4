// Stand-in for the Adobe Mobile analytics SDK (com.adobe.mobile.ADBMobile): logs what it is sent and reaches no server.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.adobe.mobile
{
	public static class ADBMobile
	{
		static string Str(Dictionary<string, object> data) { return data == null ? "" : " {" + string.Join(", ", data.Select(kv => kv.Key + "=" + kv.Value)) + "}"; }

		public static void SetContext() { Debug.Log("ADBMobile.SetContext"); }
		public static void SetDebugLogging(bool enabled) { Debug.Log("ADBMobile.SetDebugLogging: " + enabled); }
		public static void CollectLifecycleData() { Debug.Log("ADBMobile.CollectLifecycleData"); }
		public static void PauseCollectingLifecycleData() { Debug.Log("ADBMobile.PauseCollectingLifecycleData"); }
		public static void TrackAction(string action, Dictionary<string, object> contextData) { Debug.Log("ADBMobile.TrackAction: " + action + Str(contextData)); }
		public static void TrackState(string state, Dictionary<string, object> contextData) { Debug.Log("ADBMobile.TrackState: " + state + Str(contextData)); }
		[Obsolete]
		public static void TrackLifetimeValueIncrease(double amount, Dictionary<string, object> contextData)
		{
			Debug.Log("ADBMobile.TrackLifetimeValueIncrease: " + amount + Str(contextData));
		}
	}
}
