using System.Collections;
using UnityEngine;

namespace ContentManagementSystem
{
	// A handler of one kind of CMS bundle.
	public interface CMS_HandlerInterface
	{
		IEnumerator DoWork(MetaDataAssetBundle metaDataAssetBundle, AssetBundle assetBundle);
		bool ShouldDownload(MetaDataAssetBundle metaDataAssetBundle);
		bool AlwaysProcess { get; }
		bool ProcessIfCached { get; }
	}
}
