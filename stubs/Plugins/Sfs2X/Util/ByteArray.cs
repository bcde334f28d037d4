// Stand-in for the SmartFox client: ByteArray, the bytes of a binary SFSObject/SFSArray.
namespace Sfs2X.Util
{
	/// <summary>
	/// This stub only holds the bytes; the SmartFox ByteArray also reads and writes values.
	/// </summary>
	public class ByteArray
	{
		public ByteArray() : this(new byte[0]) { }
		public ByteArray(byte[] bytes) { Bytes = bytes ?? new byte[0]; }
		public byte[] Bytes { get; set; }
		public int Length { get { return Bytes.Length; } }
	}
}
