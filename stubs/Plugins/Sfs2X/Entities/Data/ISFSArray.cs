// Stand-in for the SmartFox client: ISFSArray, a typed list; enumerating it yields its elements.
using System.Collections;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	/// <summary>
	/// This has fewer typed getters and adders than SmartFox's ISFSArray: byte, short and most
	/// array element types are absent.
	/// </summary>
	public interface ISFSArray : IEnumerable
	{
		int Size();
		bool Contains(object obj);
		bool IsNull(int index);
		object GetElementAt(int index);
		object RemoveElementAt(int index);

		bool GetBool(int index);
		int GetInt(int index);
		long GetLong(int index);
		float GetFloat(int index);
		double GetDouble(int index);
		string GetUtfString(int index);
		int[] GetIntArray(int index);
		string[] GetUtfStringArray(int index);
		ISFSObject GetSFSObject(int index);
		ISFSArray GetSFSArray(int index);

		void AddNull();
		void AddBool(bool val);
		void AddInt(int val);
		void AddLong(long val);
		void AddFloat(float val);
		void AddDouble(double val);
		void AddUtfString(string val);
		void AddIntArray(int[] val);
		void AddUtfStringArray(string[] val);
		void AddSFSObject(ISFSObject val);
		void AddSFSArray(ISFSArray val);

		ByteArray ToBinary();
		string ToJson();
		string GetDump(bool format = true);
	}
}
