// Stand-in for the SmartFox client: the value conversions, binary/JSON encodings and dumps behind SFSObject/SFSArray.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	internal static class SFSCodec
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public static bool ToBool(object v) { return v != null && Convert.ToBoolean(v, Inv); }
		public static int ToInt(object v) { return v == null ? 0 : Convert.ToInt32(v, Inv); }
		public static long ToLong(object v) { return v == null ? 0 : Convert.ToInt64(v, Inv); }
		public static float ToFloat(object v) { return v == null ? 0 : Convert.ToSingle(v, Inv); }
		public static double ToDouble(object v) { return v == null ? 0 : Convert.ToDouble(v, Inv); }
		public static string ToStr(object v) { return v == null ? null : v as string ?? Convert.ToString(v, Inv); }

		public static T[] Arr<T>(object v, Func<object, T> conv)
		{
			if (v == null || v is T[]) return (T[])v;
			var e = v as IEnumerable;
			return e == null || v is string ? null : e.Cast<object>().Select(conv).ToArray();
		}

		public static ByteArray Bytes(object v)
		{
			if (v == null || v is ByteArray) return (ByteArray)v;
			if (v is string) return new ByteArray(Convert.FromBase64String((string)v));
			var a = Arr(v, x => Convert.ToByte(x, Inv));
			return a == null ? null : new ByteArray(a);
		}

		public static SFSDataType TypeOf(object v)
		{
			if (v == null) return SFSDataType.NULL;
			if (v is bool) return SFSDataType.BOOL;
			if (v is byte) return SFSDataType.BYTE;
			if (v is short) return SFSDataType.SHORT;
			if (v is int) return SFSDataType.INT;
			if (v is long) return SFSDataType.LONG;
			if (v is float) return SFSDataType.FLOAT;
			if (v is double) return SFSDataType.DOUBLE;
			if (v is string) return SFSDataType.UTF_STRING;
			if (v is bool[]) return SFSDataType.BOOL_ARRAY;
			if (v is ByteArray) return SFSDataType.BYTE_ARRAY;
			if (v is short[]) return SFSDataType.SHORT_ARRAY;
			if (v is int[]) return SFSDataType.INT_ARRAY;
			if (v is long[]) return SFSDataType.LONG_ARRAY;
			if (v is float[]) return SFSDataType.FLOAT_ARRAY;
			if (v is double[]) return SFSDataType.DOUBLE_ARRAY;
			if (v is string[]) return SFSDataType.UTF_STRING_ARRAY;
			if (v is ISFSArray) return SFSDataType.SFS_ARRAY;
			if (v is ISFSObject) return SFSDataType.SFS_OBJECT;
			throw new ArgumentException("Not an SFS value: " + v.GetType());
		}

		// Binary: a type byte, then the value; arrays and containers carry their count, objects their keys.
		public static byte[] ToBinary(object root)
		{
			var ms = new MemoryStream();
			// BinaryWriter writes little-endian numbers and strings with a 7-bit encoded length
			// prefix, so these bytes differ from SmartFox's own big-endian encoding with 16-bit
			// string lengths and counts; they read back only through FromBinary.
			using (var w = new BinaryWriter(ms, Encoding.UTF8)) Write(w, root);
			return ms.ToArray();
		}

		static void Write(BinaryWriter w, object v)
		{
			var t = TypeOf(v);
			w.Write((byte)t);
			switch (t)
			{
				case SFSDataType.BOOL: w.Write((bool)v); break;
				case SFSDataType.BYTE: w.Write((byte)v); break;
				case SFSDataType.SHORT: w.Write((short)v); break;
				case SFSDataType.INT: w.Write((int)v); break;
				case SFSDataType.LONG: w.Write((long)v); break;
				case SFSDataType.FLOAT: w.Write((float)v); break;
				case SFSDataType.DOUBLE: w.Write((double)v); break;
				case SFSDataType.UTF_STRING: w.Write((string)v); break;
				case SFSDataType.BYTE_ARRAY: var b = ((ByteArray)v).Bytes; w.Write(b.Length); w.Write(b); break;
				case SFSDataType.SFS_OBJECT:
					var o = (ISFSObject)v;
					w.Write(o.Size());
					foreach (var k in o.GetKeys()) { w.Write(k); Write(w, o.Get(k)); }
					break;
				case SFSDataType.NULL: break;
				default:
					var list = ((IEnumerable)v).Cast<object>().ToList();
					w.Write(list.Count);
					foreach (var x in list) if (t == SFSDataType.SFS_ARRAY) Write(w, x); else WriteRaw(w, x);
					break;
			}
		}

		static void WriteRaw(BinaryWriter w, object x)
		{
			if (x is bool) w.Write((bool)x); else if (x is short) w.Write((short)x); else if (x is int) w.Write((int)x);
			else if (x is long) w.Write((long)x); else if (x is float) w.Write((float)x); else if (x is double) w.Write((double)x);
			else w.Write((string)x ?? "");
		}

		public static object FromBinary(byte[] bytes)
		{
			using (var r = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8)) return Read(r);
		}

		static object Read(BinaryReader r)
		{
			var t = (SFSDataType)r.ReadByte();
			switch (t)
			{
				case SFSDataType.NULL: return null;
				case SFSDataType.BOOL: return r.ReadBoolean();
				case SFSDataType.BYTE: return r.ReadByte();
				case SFSDataType.SHORT: return r.ReadInt16();
				case SFSDataType.INT: return r.ReadInt32();
				case SFSDataType.LONG: return r.ReadInt64();
				case SFSDataType.FLOAT: return r.ReadSingle();
				case SFSDataType.DOUBLE: return r.ReadDouble();
				case SFSDataType.UTF_STRING: return r.ReadString();
				case SFSDataType.BYTE_ARRAY: return new ByteArray(r.ReadBytes(r.ReadInt32()));
				case SFSDataType.BOOL_ARRAY: return Many(r, r.ReadBoolean);
				case SFSDataType.SHORT_ARRAY: return Many(r, r.ReadInt16);
				case SFSDataType.INT_ARRAY: return Many(r, r.ReadInt32);
				case SFSDataType.LONG_ARRAY: return Many(r, r.ReadInt64);
				case SFSDataType.FLOAT_ARRAY: return Many(r, r.ReadSingle);
				case SFSDataType.DOUBLE_ARRAY: return Many(r, r.ReadDouble);
				case SFSDataType.UTF_STRING_ARRAY: return Many(r, r.ReadString);
				case SFSDataType.SFS_ARRAY:
					var a = new SFSArray();
					for (int i = r.ReadInt32(); i > 0; i--) a.Add(Read(r));
					return a;
				case SFSDataType.SFS_OBJECT:
					var o = new SFSObject();
					for (int i = r.ReadInt32(); i > 0; i--) { var k = r.ReadString(); o.Put(k, Read(r)); }
					return o;
			}
			throw new InvalidDataException("Unknown SFS type byte " + (int)t);
		}

		static T[] Many<T>(BinaryReader r, Func<T> read)
		{
			var a = new T[r.ReadInt32()];
			for (int i = 0; i < a.Length; i++) a[i] = read();
			return a;
		}

		// JSON: plain JSON through Newtonsoft; objects come back as SFSObject, arrays as SFSArray.
		public static string ToJson(object v) { return ToToken(v).ToString(Formatting.None); }

		static JToken ToToken(object v)
		{
			var o = v as ISFSObject;
			if (o != null) return new JObject(o.GetKeys().Select(k => new JProperty(k, ToToken(o.Get(k)))));
			if (v is ByteArray) return new JValue(Convert.ToBase64String(((ByteArray)v).Bytes));
			if (v is IEnumerable && !(v is string)) return new JArray(((IEnumerable)v).Cast<object>().Select(ToToken));
			return new JValue(v);
		}

		public static object FromJson(string json)
		{
			using (var r = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
				return FromToken(JToken.ReadFrom(r));
		}

		static object FromToken(JToken t)
		{
			switch (t.Type)
			{
				case JTokenType.Object:
					var o = new SFSObject();
					foreach (var p in ((JObject)t).Properties()) o.Put(p.Name, FromToken(p.Value));
					return o;
				case JTokenType.Array:
					var a = new SFSArray();
					foreach (var x in (JArray)t) a.Add(FromToken(x));
					return a;
				case JTokenType.Integer:
					var n = ((JValue)t).Value;
					if (!(n is long)) return (double)t;
					var l = (long)n;
					return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
				case JTokenType.Float: return Convert.ToDouble(((JValue)t).Value, Inv);
				case JTokenType.Boolean: return (bool)t;
				case JTokenType.Null: case JTokenType.Undefined: return null;
				default: return ToStr(((JValue)t).Value);
			}
		}

		// Dump: one "(type) key: value" line each, containers indented.
		public static string Dump(object v, bool format)
		{
			var sb = new StringBuilder();
			Dump(sb, v, 0, format);
			return sb.ToString();
		}

		static void Dump(StringBuilder sb, object v, int depth, bool format)
		{
			string nl = format ? "\n" : " ", ind = format ? new string('\t', depth + 1) : "";
			var o = v as ISFSObject;
			var a = v as ISFSArray;
			if (o == null && a == null) { sb.Append(Show(v)); return; }
			sb.Append(o != null ? "{" : "[").Append(nl);
			int n = o != null ? o.Size() : a.Size();
			var keys = o != null ? o.GetKeys() : null;
			for (int i = 0; i < n; i++)
			{
				var x = o != null ? o.Get(keys[i]) : a.GetElementAt(i);
				sb.Append(ind).Append('(').Append(TypeOf(x).ToString().ToLowerInvariant()).Append(") ");
				if (o != null) sb.Append(keys[i]).Append(": ");
				Dump(sb, x, depth + 1, format);
				sb.Append(nl);
			}
			sb.Append(format ? new string('\t', depth) : "").Append(o != null ? "}" : "]");
		}

		static string Show(object v)
		{
			if (v == null) return "null";
			if (v is ByteArray) return "byte[" + ((ByteArray)v).Length + "]";
			if (v is IEnumerable && !(v is string)) return "[" + string.Join(", ", ((IEnumerable)v).Cast<object>().Select(Show)) + "]";
			return ToStr(v);
		}
	}
}
