// Stand-in for the SmartFox client: SFSObject, a real typed key/value container with binary and JSON round trips.
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Util;
using C = Sfs2X.Entities.Data.SFSCodec;

namespace Sfs2X.Entities.Data
{
	public class SFSObject : ISFSObject
	{
		/// <summary>
		/// Values sit in the dictionary bare, without the SFSDataWrapper that SmartFox's SFSObject
		/// keeps with each value's type.
		/// </summary>
		readonly Dictionary<string, object> data = new Dictionary<string, object>();

		public static SFSObject NewInstance() { return new SFSObject(); }
		public static SFSObject NewFromBinaryData(ByteArray ba) { return (SFSObject)C.FromBinary(ba.Bytes); }
		public static SFSObject NewFromJsonData(string js) { return (SFSObject)C.FromJson(js); }

		public bool ContainsKey(string key) { return data.ContainsKey(key); }
		public bool IsNull(string key) { return Get(key) == null; }
		public string[] GetKeys() { return data.Keys.ToArray(); }
		public int Size() { return data.Count; }
		public void RemoveElement(string key) { data.Remove(key); }
		public object Get(string key) { object v; return data.TryGetValue(key, out v) ? v : null; }
		internal void Put(string key, object val) { data[key] = val; }

		public bool GetBool(string key) { return C.ToBool(Get(key)); }
		public int GetInt(string key) { return C.ToInt(Get(key)); }
		public long GetLong(string key) { return C.ToLong(Get(key)); }
		public float GetFloat(string key) { return C.ToFloat(Get(key)); }
		public double GetDouble(string key) { return C.ToDouble(Get(key)); }
		public string GetUtfString(string key) { return C.ToStr(Get(key)); }
		public bool[] GetBoolArray(string key) { return C.Arr(Get(key), C.ToBool); }
		public int[] GetIntArray(string key) { return C.Arr(Get(key), C.ToInt); }
		public long[] GetLongArray(string key) { return C.Arr(Get(key), C.ToLong); }
		public float[] GetFloatArray(string key) { return C.Arr(Get(key), C.ToFloat); }
		public double[] GetDoubleArray(string key) { return C.Arr(Get(key), C.ToDouble); }
		public string[] GetUtfStringArray(string key) { return C.Arr(Get(key), C.ToStr); }
		public ByteArray GetByteArray(string key) { return C.Bytes(Get(key)); }
		public ISFSObject GetSFSObject(string key) { return Get(key) as ISFSObject; }
		public ISFSArray GetSFSArray(string key) { return Get(key) as ISFSArray; }

		public void PutNull(string key) { Put(key, null); }
		public void PutBool(string key, bool val) { Put(key, val); }
		public void PutInt(string key, int val) { Put(key, val); }
		public void PutLong(string key, long val) { Put(key, val); }
		public void PutFloat(string key, float val) { Put(key, val); }
		public void PutDouble(string key, double val) { Put(key, val); }
		public void PutUtfString(string key, string val) { Put(key, val); }
		public void PutBoolArray(string key, bool[] val) { Put(key, val); }
		public void PutIntArray(string key, int[] val) { Put(key, val); }
		public void PutLongArray(string key, long[] val) { Put(key, val); }
		public void PutFloatArray(string key, float[] val) { Put(key, val); }
		public void PutDoubleArray(string key, double[] val) { Put(key, val); }
		public void PutUtfStringArray(string key, string[] val) { Put(key, val); }
		public void PutByteArray(string key, ByteArray val) { Put(key, val); }
		public void PutSFSObject(string key, ISFSObject val) { Put(key, val); }
		public void PutSFSArray(string key, ISFSArray val) { Put(key, val); }

		public ByteArray ToBinary() { return new ByteArray(C.ToBinary(this)); }
		public string ToJson() { return C.ToJson(this); }
		public string GetDump(bool format = true) { return C.Dump(this, format); }
		public override string ToString() { return "[SFSObject, size: " + Size() + "]"; }
	}
}
