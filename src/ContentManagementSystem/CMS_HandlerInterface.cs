/*
 * Contract for a bundle handler: a coroutine that works on a loaded bundle with its metadata, a
 * choice of whether to download it, and two flags for when to process it.
 */
using System.Collections;
using UnityEngine;

namespace ContentManagementSystem
{
	public interface CMS_HandlerInterface
	{
		IEnumerator DoWork(MetaDataAssetBundle metaDataAssetBundle, AssetBundle assetBundle);
		bool ShouldDownload(MetaDataAssetBundle metaDataAssetBundle);
		bool AlwaysProcess { get; }
		bool ProcessIfCached { get; }
	}
}
