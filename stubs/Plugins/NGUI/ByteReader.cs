// Stand-in for NGUI: ByteReader, reads the lines of a text asset and its "key = value" dictionary.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ByteReader
{
	readonly byte[] mBuffer;
	int mOffset;

	public ByteReader(byte[] bytes) { mBuffer = bytes ?? new byte[0]; }
	public ByteReader(TextAsset asset) : this(asset.bytes) { }

	public bool canRead { get { return mOffset < mBuffer.Length; } }

	/// <summary>
	/// Empty lines come back as empty strings here, while NGUI's ReadLine skips them by default.
	/// </summary>
	public string ReadLine()
	{
		if (!canRead) return null;
		if (mOffset == 0 && mBuffer.Length >= 3 && mBuffer[0] == 0xEF && mBuffer[1] == 0xBB && mBuffer[2] == 0xBF) mOffset = 3;
		int start = mOffset;
		while (mOffset < mBuffer.Length && mBuffer[mOffset] != '\n') mOffset++;
		string line = Encoding.UTF8.GetString(mBuffer, start, mOffset - start).TrimEnd('\r');
		mOffset++;
		return line;
	}

	public Dictionary<string, string> ReadDictionary()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		for (string line = ReadLine(); line != null; line = ReadLine())
		{
			if (line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq <= 0) continue;
			dict[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		return dict;
	}
}
