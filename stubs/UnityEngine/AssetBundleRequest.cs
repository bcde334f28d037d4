// Stand-in for the Unity engine: the operation that loads an asset bundle over frames.
namespace UnityEngine
{
	public partial class AssetBundleCreateRequest : AsyncOperation { }
}
