/*
 * Exposes Any as a compile-time alias for the All display-platforms value.
 */
namespace ObjectPersistence {
	public static class InterstitialTargetPlatformType
	{
		public const TunableInterstitial.DisplayPlatforms Any = TunableInterstitial.DisplayPlatforms.All;
	}
}
