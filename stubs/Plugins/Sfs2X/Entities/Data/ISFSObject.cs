// Stand-in for the SmartFox client: ISFSObject, a typed key/value container.
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	/// <summary>
	/// The byte, short, short-array and class getters and putters of SmartFox's ISFSObject are
	/// absent here; byte arrays remain.
	/// </summary>
	public interface ISFSObject
	{
		bool ContainsKey(string key);
		bool IsNull(string key);
		string[] GetKeys();
		int Size();
		void RemoveElement(string key);
		object Get(string key);

		bool GetBool(string key);
		int GetInt(string key);
		long GetLong(string key);
		float GetFloat(string key);
		double GetDouble(string key);
		string GetUtfString(string key);
		bool[] GetBoolArray(string key);
		int[] GetIntArray(string key);
		long[] GetLongArray(string key);
		float[] GetFloatArray(string key);
		double[] GetDoubleArray(string key);
		string[] GetUtfStringArray(string key);
		ByteArray GetByteArray(string key);
		ISFSObject GetSFSObject(string key);
		ISFSArray GetSFSArray(string key);

		void PutNull(string key);
		void PutBool(string key, bool val);
		void PutInt(string key, int val);
		void PutLong(string key, long val);
		void PutFloat(string key, float val);
		void PutDouble(string key, double val);
		void PutUtfString(string key, string val);
		void PutBoolArray(string key, bool[] val);
		void PutIntArray(string key, int[] val);
		void PutLongArray(string key, long[] val);
		void PutFloatArray(string key, float[] val);
		void PutDoubleArray(string key, double[] val);
		void PutUtfStringArray(string key, string[] val);
		void PutByteArray(string key, ByteArray val);
		void PutSFSObject(string key, ISFSObject val);
		void PutSFSArray(string key, ISFSArray val);

		ByteArray ToBinary();
		string ToJson();
		string GetDump(bool format = true);
	}
}
