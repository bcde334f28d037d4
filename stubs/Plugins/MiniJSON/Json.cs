// Stand-in for MiniJSON: Json.Deserialize/Serialize over Newtonsoft.Json, giving MiniJSON's shapes (Dictionary<string, object>, List<object>, long, double, string, bool, null).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try { return Convert(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })); }
			catch (JsonException) { return null; }
		}

		static object Convert(JToken t)
		{
			switch (t.Type)
			{
				case JTokenType.Object: return ((JObject)t).Properties().ToDictionary(p => p.Name, p => Convert(p.Value));
				case JTokenType.Array: return t.Select(Convert).ToList();
				case JTokenType.Integer: return t.Value<long>();
				case JTokenType.Float: return t.Value<double>();
				case JTokenType.Boolean: return t.Value<bool>();
				case JTokenType.Null: case JTokenType.Undefined: return null;
				default: return (string)t;
			}
		}

		/// <summary>
		/// Other objects become JSON objects of their public members here, while MiniJSON writes
		/// their ToString() as a string.
		/// </summary>
		public static string Serialize(object obj) { return JsonConvert.SerializeObject(obj); }
	}
}
