// Stand-in for the SmartFox client: the type tags of SFSObject/SFSArray values (also the binary type byte).
namespace Sfs2X.Entities.Data
{
	public enum SFSDataType
	{
		NULL, BOOL, BYTE, SHORT, INT, LONG, FLOAT, DOUBLE, UTF_STRING, BOOL_ARRAY, BYTE_ARRAY, SHORT_ARRAY,
		INT_ARRAY, LONG_ARRAY, FLOAT_ARRAY, DOUBLE_ARRAY, UTF_STRING_ARRAY, SFS_ARRAY, SFS_OBJECT
	}
}
