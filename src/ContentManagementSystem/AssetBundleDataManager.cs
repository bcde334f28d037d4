/*
 * Keeps the known asset bundles in a static dictionary keyed by name, saved as an XML file under
 * the CMS data path. Init reloads the dictionary from disk, and AddBundleData merges in new
 * entries. SaveAllBundleDataToDisk writes each name, hash and cached flag back. Bundles are then
 * split into required ones, needed up front, and deferred ones, with interstitial bundles in
 * neither list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ContentManagementSystem
{
	public static class AssetBundleDataManager
	{
		public static readonly string FILE_NAME = "AssetBundleData.xml";
		public static readonly string XML_BUNDLE = "playerdata";

		static Dictionary<string, AssetBundleData> m_bundles = new Dictionary<string, AssetBundleData>();

		public static void Init()
		{
			// Clearing first means that a missing file leaves an empty registry rather than stale
			// entries.
			m_bundles.Clear();
			string path = CMS.GetDataPath(FILE_NAME);
			if (!File.Exists(path))
			{
				return;
			}
			foreach (XElement elem in XDocument.Load(path).Root.Elements("Bundle"))
			{
				AssetBundleData data = new AssetBundleData(elem.Attribute("name").Value, elem.Attribute("hash").Value);
				// Only the cached flag is saved; loaded and processed start false after every
				// Init.
				data.BundleCached = elem.Attribute("cached").Value == "true";
				// If a name appears twice in the file, the last entry is kept.
				m_bundles[data.BundleName] = data;
			}
		}

		public static void AddBundleData(string bundleName, string bundleHash)
		{
			AssetBundleData data;
			if (m_bundles.TryGetValue(bundleName, out data))
			{
				// A changed hash clears all three flags, so the bundle counts as neither cached,
				// loaded nor processed; an unchanged hash leaves everything as it is.
				if (data.BundleHash != bundleHash)
				{
					data.BundleHash = bundleHash;
					data.BundleCached = false;
					data.BundleLoaded = false;
					data.BundleProcessed = false;
				}
				return;
			}
			m_bundles[bundleName] = new AssetBundleData(bundleName, bundleHash);
		}

		public static AssetBundleData GetBundleDataByName(string bundleName)
		{
			AssetBundleData data;
			return m_bundles.TryGetValue(bundleName, out data) ? data : null;
		}

		static bool IsRequired(AssetBundleData data)
		{
			switch (data.BundleType)
			{
				case AssetBundleData.AssetBundleType.Player:
				case AssetBundleData.AssetBundleType.Stadium:
					// Among player and stadium bundles, only the two defaults are required, and
					// the rest fall into the deferred list.
					return data.BundleName == CMS.Instance.DefaultPlayerBundle || data.BundleName == CMS.Instance.DefaultStadiumBundle;
				case AssetBundleData.AssetBundleType.Interstitial:
					return false;
			}
			// Every other type, including XML, atlas and card images, is required.
			return true;
		}

		public static bool HasAllRequiredBundles()
		{
			// Checks names only, not types or flags; the playerdata bundle and both default
			// bundles have to be present.
			return m_bundles.ContainsKey(XML_BUNDLE) && m_bundles.ContainsKey(CMS.Instance.DefaultPlayerBundle) && m_bundles.ContainsKey(CMS.Instance.DefaultStadiumBundle);
		}

		public static List<AssetBundleData> RequiredBundles()
		{
			return m_bundles.Values.Where(IsRequired).ToList();
		}

		public static List<AssetBundleData> DeferredBundles()
		{
			return m_bundles.Values.Where(data => !IsRequired(data) && data.BundleType != AssetBundleData.AssetBundleType.Interstitial).ToList();
		}

		public static void SaveAllBundleDataToDisk()
		{
			XElement root = new XElement("AssetBundles", m_bundles.Values.Select(data => new XElement("Bundle",
				new XAttribute("name", data.BundleName),
				new XAttribute("hash", data.BundleHash),
				new XAttribute("cached", data.BundleCached ? "true" : "false"))));
			// Creates the data folder if it is missing, so saving works before the folder exists.
			Directory.CreateDirectory(CMS.GetDataPath());
			new XDocument(root).Save(CMS.GetDataPath(FILE_NAME));
		}
	}
}
