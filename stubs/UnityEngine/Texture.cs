// Stand-in for the Unity engine: textures keep their pixels (PNG in and out), materials and shaders keep what they are given; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, PVRTC_RGBA4 = 33, RGBAHalf = 17, ETC2_RGBA8 = 47 }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Point, Bilinear, Trilinear }

	public partial class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public float mipMapBias { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; }
		public int anisoLevel { get; set; }
	}

	public partial class Texture2D : Texture
	{
		private Color[] pixels;

		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		/// <summary>
		/// mipChain and linear are ignored: no mip levels or colour-space flag are kept, and pixels
		/// are stored as full Color whatever the format, unlike Unity.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.format = format;
			Resize(width, height);
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height, format, mipChain) { }

		private Texture2D() : this(2, 2) { }

		/// <summary>
		/// Each read builds a new texture, unlike Unity's whiteTexture and blackTexture, which
		/// return one shared built-in texture.
		/// </summary>
		public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.SetPixels(Fill(16, Color.white)); return t; } }
		public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); t.SetPixels(Fill(16, Color.black)); return t; } }

		private static Color[] Fill(int n, Color c) { var a = new Color[n]; for (int i = 0; i < n; i++) a[i] = c; return a; }

		public bool Resize(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color[w * h];
			return true;
		}

		/// <summary>
		/// Out-of-range coordinates are always clamped here, whereas Unity clamps or repeats them
		/// by wrapMode.
		/// </summary>
		public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		public Color32[] GetPixels32() { return Array.ConvertAll(pixels, c => (Color32)c); }
		public void SetPixels32(Color32[] colors) { SetPixels(Array.ConvertAll(colors, c => (Color)c)); }
		/// <summary>
		/// Unity uploads the pixels to the GPU on Apply; this stub keeps no GPU copy, so these
		/// calls do nothing and the pixels stay readable.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		/// <summary>Copies the active render texture's pixels (a stand-in render texture holds no drawing: it reads blank).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.clear);
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { ReadPixels(source, destX, destY); }

		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++) { Color32 c = pixels[y * width + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new MemoryStream();
			WriteInt(ihdr, width); WriteInt(ihdr, height); ihdr.Write(new byte[] { 8, 6, 0, 0, 0 });
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// <summary>Reads a PNG (8-bit grey, RGB, palette, grey+alpha or RGBA, not interlaced) into the texture's pixels.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only PNG is read; JPEG data, which Unity also loads, returns false here.
			if (data == null || data.Length < 33 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			int pos = 8, w = 0, h = 0, colorType = 0, depth = 8;
			var idat = new MemoryStream();
			byte[] palette = null;
			while (pos + 8 <= data.Length)
			{
				int len = ReadInt(data, pos);
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				if (type == "IHDR") { w = ReadInt(data, pos + 8); h = ReadInt(data, pos + 12); depth = data[pos + 16]; colorType = data[pos + 17]; }
				else if (type == "PLTE") { palette = new byte[len]; Array.Copy(data, pos + 8, palette, 0, len); }
				else if (type == "IDAT") idat.Write(data, pos + 8, len);
				pos += 12 + len;
			}
			int channels = colorType == 2 ? 3 : colorType == 6 ? 4 : colorType == 4 ? 2 : 1;
			if (depth != 8 || w <= 0 || h <= 0) return false;
			idat.Position = 0;
			var raw = new MemoryStream();
			using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
			byte[] bytes = raw.ToArray();
			int stride = w * channels;
			var prev = new byte[stride];
			Resize(w, h);
			for (int row = 0; row < h; row++)
			{
				int filter = bytes[row * (stride + 1)];
				var line = new byte[stride];
				Array.Copy(bytes, row * (stride + 1) + 1, line, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? line[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
					int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
					int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
					line[i] = (byte)(line[i] + add);
				}
				for (int x = 0; x < w; x++)
				{
					int o = x * channels;
					Color32 c;
					if (colorType == 3 && palette != null) c = new Color32(palette[line[o] * 3], palette[line[o] * 3 + 1], palette[line[o] * 3 + 2], 255);
					else if (channels >= 3) c = new Color32(line[o], line[o + 1], line[o + 2], channels == 4 ? line[o + 3] : (byte)255);
					else c = new Color32(line[o], line[o], line[o], channels == 2 ? line[o + 1] : (byte)255);
					pixels[(h - 1 - row) * w + x] = c;
				}
				prev = line;
			}
			return true;
		}

		private static int ReadInt(byte[] d, int p) { return d[p] << 24 | d[p + 1] << 16 | d[p + 2] << 8 | d[p + 3]; }

		private static void WriteInt(Stream s, int v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

		private static void Chunk(Stream s, string type, byte[] body)
		{
			WriteInt(s, body.Length);
			byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
			s.Write(head);
			s.Write(body);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Concat(head, body))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(s, (int)~crc);
		}

		private static IEnumerable<byte> Concat(byte[] a, byte[] b) { foreach (byte x in a) yield return x; foreach (byte x in b) yield return x; }
	}

	public partial class Shader : Object
	{
		/// <summary>
		/// Unity returns null for a shader name it does not know; this stub returns a new shader
		/// for any name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public partial class Material : Object
	{
		private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		private readonly HashSet<string> keywords = new HashSet<string>();

		public Material(Shader shader) { this.shader = shader; }
		/// <summary>
		/// Keywords and renderQueue are not copied, though Unity's copy constructor copies them.
		/// </summary>
		public Material(Material source) { shader = source.shader; properties = new Dictionary<string, object>(source.properties); name = source.name; }
		private Material() { }

		public Shader shader { get; set; }
		public int renderQueue { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_ST", Vector2.one); } set { properties["_MainTex_ST"] = value; } }

		private T Get<T>(string key, T fallback) { return properties.TryGetValue(key, out object v) && v is T t ? t : fallback; }

		/// <summary>
		/// Unity answers by the shader's properties; here _Color and _MainTex always exist, and
		/// other names exist only once set.
		/// </summary>
		public bool HasProperty(string name) { return properties.ContainsKey(name) || name == "_Color" || name == "_MainTex"; }
		public void SetColor(string name, Color value) { properties[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetFloat(string name, float value) { properties[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetInt(string name, int value) { properties[name] = value; }
		public void SetVector(string name, Vector4 value) { properties[name] = value; }
		public void SetTexture(string name, Texture value) { properties[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 value) { properties[name + "_Offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_Offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 value) { properties[name + "_Scale"] = value; }
		public void EnableKeyword(string keyword) { keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
		public void CopyPropertiesFromMaterial(Material m) { foreach (var p in m.properties) properties[p.Key] = p.Value; }
	}
}
