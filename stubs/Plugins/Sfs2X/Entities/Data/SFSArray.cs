// Stand-in for the SmartFox client: SFSArray, a real typed list with binary and JSON round trips.
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Util;
using C = Sfs2X.Entities.Data.SFSCodec;

namespace Sfs2X.Entities.Data
{
	public class SFSArray : ISFSArray
	{
		/// <summary>
		/// Elements are kept as bare objects, without the SFSDataWrapper and type tag that
		/// SmartFox's SFSArray stores with each one.
		/// </summary>
		readonly List<object> data = new List<object>();

		public static SFSArray NewInstance() { return new SFSArray(); }
		public static SFSArray NewFromBinaryData(ByteArray ba) { return (SFSArray)C.FromBinary(ba.Bytes); }
		public static SFSArray NewFromJsonData(string js) { return (SFSArray)C.FromJson(js); }

		public int Size() { return data.Count; }
		public bool Contains(object obj) { return data.Contains(obj); }
		public bool IsNull(int index) { return data[index] == null; }
		public object GetElementAt(int index) { return data[index]; }
		public object RemoveElementAt(int index) { var v = data[index]; data.RemoveAt(index); return v; }
		internal void Add(object val) { data.Add(val); }
		public IEnumerator GetEnumerator() { return data.GetEnumerator(); }

		public bool GetBool(int index) { return C.ToBool(data[index]); }
		public int GetInt(int index) { return C.ToInt(data[index]); }
		public long GetLong(int index) { return C.ToLong(data[index]); }
		public float GetFloat(int index) { return C.ToFloat(data[index]); }
		public double GetDouble(int index) { return C.ToDouble(data[index]); }
		public string GetUtfString(int index) { return C.ToStr(data[index]); }
		public int[] GetIntArray(int index) { return C.Arr(data[index], C.ToInt); }
		public string[] GetUtfStringArray(int index) { return C.Arr(data[index], C.ToStr); }
		public ISFSObject GetSFSObject(int index) { return data[index] as ISFSObject; }
		public ISFSArray GetSFSArray(int index) { return data[index] as ISFSArray; }

		public void AddNull() { Add(null); }
		public void AddBool(bool val) { Add(val); }
		public void AddInt(int val) { Add(val); }
		public void AddLong(long val) { Add(val); }
		public void AddFloat(float val) { Add(val); }
		public void AddDouble(double val) { Add(val); }
		public void AddUtfString(string val) { Add(val); }
		public void AddIntArray(int[] val) { Add(val); }
		public void AddUtfStringArray(string[] val) { Add(val); }
		public void AddSFSObject(ISFSObject val) { Add(val); }
		public void AddSFSArray(ISFSArray val) { Add(val); }

		public ByteArray ToBinary() { return new ByteArray(C.ToBinary(this)); }
		public string ToJson() { return C.ToJson(this); }
		public string GetDump(bool format = true) { return C.Dump(this, format); }
		public override string ToString() { return "[SFSArray, size: " + Size() + "]"; }
	}
}
