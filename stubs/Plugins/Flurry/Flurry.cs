// Stand-in for the Flurry analytics SDK: logs what it is sent and reaches no server.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FlurrySDK
{
	public static class Flurry
	{
		static string Str(Dictionary<string, string> data) { return data == null || data.Count == 0 ? "" : " {" + string.Join(", ", data.Select(kv => kv.Key + "=" + kv.Value)) + "}"; }

		public static void Init(string apiKey, bool logEnabled) { Debug.Log("Flurry.Init: " + apiKey + (logEnabled ? " (debug log)" : "")); }
		public static void LogEvent(string eventId, Dictionary<string, string> parameters) { Debug.Log("Flurry.LogEvent: " + eventId + Str(parameters)); }
		/// <summary>
		/// Timed events are only tagged in the log and nothing measures them, unlike Flurry, which
		/// times them until EndTimedEvent is called.
		/// </summary>
		public static void LogEvent(string eventId, bool timed) { Debug.Log("Flurry.LogEvent: " + eventId + (timed ? " (timed)" : "")); }
		public static void LogPayment(string productName, string productId, int quantity, double price, string currency, string transactionId, Dictionary<string, string> parameters)
		{
			Debug.Log("Flurry.LogPayment: " + productName + " (" + productId + ") x" + quantity + " " + price + " " + currency + " " + transactionId + Str(parameters));
		}
	}
}
