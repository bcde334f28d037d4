/*
 * Describes one downloadable asset bundle: its name, hash, three progress flags and a type worked
 * out from the start of the name.
 */
namespace ContentManagementSystem
{
	public class AssetBundleData
	{
		// In the order the CMS processes them: the XML first.
		public enum AssetBundleType
		{
			XML,
			Atlas,
			StadiumPreview,
			CardImages,
			CardImagesEq,
			PackImages,
			Uniform,
			Equipment,
			Interstitial,
			Player,
			Stadium
		}

		/// <summary>
		/// The prefixes are checked in order and the first match wins. That is why cardimageseq
		/// comes before cardimages, which it also starts with. TYPES pairs with PREFIXES by index.
		/// </summary>
		static readonly string[] PREFIXES = { "player_", "stadium_", "stadiumpreview", "cardimageseq", "cardimages", "packimages", "uniform", "equipment", "interstitial", "atlas" };
		static readonly AssetBundleType[] TYPES = { AssetBundleType.Player, AssetBundleType.Stadium, AssetBundleType.StadiumPreview, AssetBundleType.CardImagesEq,
			AssetBundleType.CardImages, AssetBundleType.PackImages, AssetBundleType.Uniform, AssetBundleType.Equipment, AssetBundleType.Interstitial, AssetBundleType.Atlas };

		public AssetBundleData(string bundleName, string bundleHash)
		{
			BundleName = bundleName;
			BundleHash = bundleHash;
			BundleType = TypeOfBundle(bundleName);
		}

		public string BundleName { get; private set; }
		public string BundleHash { get; set; }
		public AssetBundleType BundleType { get; private set; }
		public int BundleTypeInt { get { return (int)BundleType; } }
		public bool BundleCached { get; set; }
		public bool BundleLoaded { get; set; }
		public bool BundleProcessed { get; set; }

		public static AssetBundleType TypeOfBundle(string bundleName)
		{
			// Lower-casing first makes the match ignore case, so "Stadium_Park" counts as a
			// Stadium bundle.
			string name = bundleName.ToLower();
			for (int i = 0; i < PREFIXES.Length; i++)
			{
				if (name.StartsWith(PREFIXES[i]))
				{
					return TYPES[i];
				}
			}
			// Names that match no prefix, such as "playerdata" (no underscore after player), count
			// as XML.
			return AssetBundleType.XML;
		}
	}
}
