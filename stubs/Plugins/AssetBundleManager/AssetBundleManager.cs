// Stand-in for the AssetBundleManager (namespace AssetBundles): loads bundles from the Content/ folder next to the program (a folder per bundle) instead of the CMS server.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
	public class LoadedAssetBundle
	{
		public AssetBundle m_AssetBundle;
		public int m_ReferencedCount = 1;
		public LoadedAssetBundle(AssetBundle assetBundle) { m_AssetBundle = assetBundle; }
	}

	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current { get { return null; } }
		public bool MoveNext() { return !IsDone(); }
		public void Reset() { }
		public abstract bool IsDone();
	}

	public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		protected string m_DownloadingError;
		protected UnityEngine.Object m_Asset;
		internal AssetBundleLoadAssetOperation(string bundleName, string assetName, Type type)
		{
			LoadedAssetBundle b = AssetBundleManager.GetLoadedAssetBundle(bundleName, out m_DownloadingError);
			if (b != null) m_Asset = b.m_AssetBundle.LoadAsset(assetName, type);
		}
		/// <summary>
		/// Loading is synchronous in this stub: the bundle and asset are loaded while the operation
		/// is built, so it is done at once, whereas the Unity AssetBundleManager's operation
		/// completes only after its download.
		/// </summary>
		public override bool IsDone() { return true; }
		public T GetAsset<T>() where T : UnityEngine.Object { return m_Asset as T; }
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperation
	{
		internal AssetBundleLoadManifestOperation(string error) : base(null, null, null) { m_DownloadingError = error; }
	}

	public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
	{
		readonly string m_DownloadingError;
		readonly AsyncOperation m_Request;
		internal AssetBundleLoadLevelOperation(string bundleName, string levelName, bool isAdditive)
		{
			if (AssetBundleManager.GetLoadedAssetBundle(bundleName, out m_DownloadingError) != null)
				m_Request = SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
			if (m_Request == null && m_DownloadingError == null) m_DownloadingError = "Cannot load scene " + levelName + " of bundle " + bundleName;
		}
		public override bool IsDone()
		{
			if (m_Request == null) { Debug.LogError(m_DownloadingError); return true; }
			return m_Request.isDone;
		}
	}

	// Bundle versions by name, as the CMS publishes them (a JSON object: bundle name -> version).
	public class AssetBundleVersionDictionary
	{
		public readonly Dictionary<string, int> Versions = new Dictionary<string, int>();
		public static AssetBundleVersionDictionary ParseFromString(string text, bool fromServer)
		{
			AssetBundleVersionDictionary d = new AssetBundleVersionDictionary();
			if (!string.IsNullOrEmpty(text))
				foreach (var kv in Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, int>>(text)) d.Versions[kv.Key] = kv.Value;
			return d;
		}
	}

	public static class AssetBundleVersionManager
	{
		public const string FILE_NAME = "AssetBundleVersions.json";
	}

	public static class AssetBundleManager
	{
		static readonly Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
		static readonly Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
		static readonly Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW>();
		static AssetBundleVersionDictionary m_Versions = new AssetBundleVersionDictionary();

		public static string ContentFolder { get { return Path.Combine(AppContext.BaseDirectory, "Content"); } }
		public static string BaseDownloadingURL { get; set; }
		public static AssetBundleManifest AssetBundleManifestObject { get; private set; }
		public static Dictionary<string, WWW> CurrentDownloads { get { return m_DownloadingWWWs; } }

		public static void InitVersionDictionary()
		{
			string file = Path.Combine(ContentFolder, AssetBundleVersionManager.FILE_NAME);
			m_Versions = AssetBundleVersionDictionary.ParseFromString(File.Exists(file) ? File.ReadAllText(file) : null, false);
		}

		public static void UpdateVersionDictionary(AssetBundleVersionDictionary latest)
		{
			foreach (var kv in latest.Versions) m_Versions.Versions[kv.Key] = kv.Value;
		}

		public static int GetBundleVersion(string assetBundleName)
		{
			int v;
			return m_Versions.Versions.TryGetValue(assetBundleName, out v) ? v : 0;
		}

		// The manifest lists each folder of Content/ as a bundle, hashed from its files.
		public static AssetBundleLoadManifestOperation Initialize()
		{
			if (!Directory.Exists(ContentFolder))
			{
				Debug.LogError("AssetBundleManager: no content folder at " + ContentFolder);
				return new AssetBundleLoadManifestOperation("No content folder at " + ContentFolder);
			}
			// Unlike the Unity manager, which downloads the manifest bundle, this stub builds its
			// manifest from MD5 hashes over each folder's relative file paths and bytes, taken in
			// ordinal order.
			var hashes = new Dictionary<string, Hash128>();
			foreach (string dir in Directory.GetDirectories(ContentFolder))
			{
				using (MD5 md5 = MD5.Create())
				{
					foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
					{
						byte[] n = System.Text.Encoding.UTF8.GetBytes(Path.GetRelativePath(dir, f)), c = Read(f);
						md5.TransformBlock(n, 0, n.Length, null, 0);
						md5.TransformBlock(c, 0, c.Length, null, 0);
					}
					md5.TransformFinalBlock(new byte[0], 0, 0);
					byte[] h = md5.Hash;
					hashes[Path.GetFileName(dir).ToLowerInvariant()] = new Hash128(BitConverter.ToUInt32(h, 0), BitConverter.ToUInt32(h, 4), BitConverter.ToUInt32(h, 8), BitConverter.ToUInt32(h, 12));
				}
			}
			AssetBundleManifestObject = new AssetBundleManifest(hashes);
			Debug.Log("AssetBundleManager: manifest of " + hashes.Count + " bundles from " + ContentFolder);
			return new AssetBundleLoadManifestOperation(null);
		}

		// A file that can't be read (a damaged bundle) hashes as empty; loading that bundle fails.
		static byte[] Read(string file)
		{
			try { return File.ReadAllBytes(file); }
			catch (IOException) { return new byte[0]; }
		}

		/// <summary>
		/// The bundle is read from disk at once instead of downloaded through WWW, and nothing here
		/// adds to CurrentDownloads, so it stays empty.
		/// </summary>
		static void LoadAssetBundle(string assetBundleName)
		{
			LoadedAssetBundle b;
			if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out b)) { b.m_ReferencedCount++; return; }
			string dir = Path.Combine(ContentFolder, assetBundleName);
			AssetBundle bundle = Directory.Exists(dir) ? AssetBundle.LoadFromFile(dir) : null;
			if (bundle == null)
			{
				m_DownloadingErrors[assetBundleName] = string.Format("Failed downloading bundle {0} from {1}: no such bundle or it is damaged", assetBundleName, dir);
				return;
			}
			m_DownloadingErrors.Remove(assetBundleName);
			m_LoadedAssetBundles[assetBundleName] = new LoadedAssetBundle(bundle);
		}

		public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
		{
			LoadedAssetBundle b = null;
			if (assetBundleName != null && m_DownloadingErrors.TryGetValue(assetBundleName, out error)) return null;
			error = null;
			if (assetBundleName != null) m_LoadedAssetBundles.TryGetValue(assetBundleName, out b);
			return b;
		}

		public static void UnloadAssetBundle(string assetBundleName)
		{
			LoadedAssetBundle b;
			if (!m_LoadedAssetBundles.TryGetValue(assetBundleName, out b) || --b.m_ReferencedCount > 0) return;
			b.m_AssetBundle.Unload(false);
			m_LoadedAssetBundles.Remove(assetBundleName);
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			LoadAssetBundle(assetBundleName);
			return new AssetBundleLoadAssetOperation(assetBundleName, assetName, type);
		}

		public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
		{
			LoadAssetBundle(assetBundleName);
			return new AssetBundleLoadLevelOperation(assetBundleName, levelName, isAdditive);
		}

		public static WWW GetDownloadByAssetName(string assetBundleName)
		{
			WWW w;
			return m_DownloadingWWWs.TryGetValue(assetBundleName, out w) ? w : null;
		}

		public static IEnumerator GetBundleSize(string assetBundleName, Action<long> callback)
		{
			string dir = Path.Combine(ContentFolder, assetBundleName);
			callback(Directory.Exists(dir) ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) : 0L);
			yield break;
		}
	}
}
