// Stand-in for the Unity engine's AssetBundle, AssetBundleManifest and Hash128: a bundle is a folder of files (.xml/.txt/.json/.csv/.bytes load as TextAsset, .png/.jpg as Texture2D).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public partial class AssetBundle : Object
	{
		Dictionary<string, string> files;
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// Opens the bundle stored as a folder; null when there is none.
		public static AssetBundle LoadFromFile(string path)
		{
			if (!Directory.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
			AssetBundle b = new AssetBundle { name = Path.GetFileName(path.TrimEnd('/', '\\')).ToLowerInvariant() };
			b.files = Directory.GetFiles(path, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
				.ToDictionary(f => ("assets/" + b.name + "/" + Path.GetRelativePath(path, f).Replace('\\', '/')).ToLowerInvariant(), f => f);
			try { foreach (string f in b.files.Values) File.OpenRead(f).Dispose(); }
			catch (IOException) { Debug.LogError("Failed to read data for the AssetBundle '" + b.name + "'."); return null; }
			return b;
		}

		public string[] GetAllAssetNames() { return files.Keys.ToArray(); }

		string Find(string name)
		{
			if (files == null || string.IsNullOrEmpty(name)) return null;
			string n = name.ToLowerInvariant();
			if (files.ContainsKey(n)) return n;
			return files.Keys.FirstOrDefault(k => Path.GetFileName(k) == n) ?? files.Keys.FirstOrDefault(k => Path.GetFileNameWithoutExtension(k) == n);
		}

		public bool Contains(string name) { return Find(name) != null; }
		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

		public Object LoadAsset(string name, Type type)
		{
			string key = Find(name);
			if (key == null) return null;
			Object o;
			if (!loaded.TryGetValue(key, out o))
			{
				string file = files[key], shortName = Path.GetFileNameWithoutExtension(file);
				// A file with any other extension is cached as null and gives null for every type,
				// whereas a Unity bundle can hold assets of any kind.
				switch (Path.GetExtension(file).ToLowerInvariant())
				{
					case ".xml": case ".txt": case ".json": case ".csv": case ".bytes":
						o = new TextAsset(shortName, File.ReadAllBytes(file));
						break;
					case ".png": case ".jpg": case ".jpeg":
						Texture2D t = new Texture2D(2, 2) { name = shortName };
						t.LoadImage(File.ReadAllBytes(file));
						o = t;
						break;
				}
				loaded[key] = o;
			}
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in loaded.Values) if (o != null) Destroy(o);
			// With false, objects already loaded survive as they do in Unity, but the bundle also
			// forgets its files, so Find and every later LoadAsset give null.
			loaded.Clear();
			files = null;
		}
	}

	public partial class AssetBundleManifest : Object
	{
		readonly Dictionary<string, Hash128> hashes;
		public AssetBundleManifest(IDictionary<string, Hash128> bundleHashes) { hashes = new Dictionary<string, Hash128>(bundleHashes); }
		public string[] GetAllAssetBundles() { return hashes.Keys.OrderBy(k => k, StringComparer.Ordinal).ToArray(); }
		public Hash128 GetAssetBundleHash(string assetBundleName) { Hash128 h; hashes.TryGetValue(assetBundleName, out h); return h; }
	}

	public partial struct Hash128
	{
		readonly uint u0, u1, u2, u3;
		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { u0 = u32_0; u1 = u32_1; u2 = u32_2; u3 = u32_3; }
		public bool isValid { get { return (u0 | u1 | u2 | u3) != 0; } }
		public override string ToString() { return string.Format("{0:x8}{1:x8}{2:x8}{3:x8}", u0, u1, u2, u3); }
	}
}
