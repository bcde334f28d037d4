// What the stadium bundles' scenes (Stadium_NNNN, loaded additively from bundle stadium_nnnn as each game loads) share:
// stadiumRoot with what it turns on as it loads (GameModes: the arcade and the authentic pieces, the game's mode wakes
// one), the crowd's flipbook (its frames from the bundle; low-spec devices stop it) and the sand of the field's dirt.
using AssetBundles;
using UnityEngine;

public static partial class Scenes
{
	private static void Stadium(int stadiumId)
	{
		string id = stadiumId.ToString("0000"), error;
		GameObject root = new GameObject("stadiumRoot");
		GameObject modes = Child(root, "GameModes");
		Child(modes, "Arcade").SetActive(false);
		Child(modes, "Authentic").SetActive(false);
		root.AddComponent<StadiumEnableOnLoad>().EnableOnLoad = new[] { modes };
		LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle("stadium_" + id, out error);
		if (bundle != null)
			Child(root, "Crowd").AddComponent<TextureFlipper>().textures = new Texture[] {
				bundle.m_AssetBundle.LoadAsset<Texture2D>("Stadium_" + id + "_Crowd0"), bundle.m_AssetBundle.LoadAsset<Texture2D>("Stadium_" + id + "_Crowd1") };
		Child(root, "Field").AddComponent<SandManager>().Materials = new[] {
			new Material(Shader.Find("FieldDirt_BlendMask19")) { name = "Infield" }, new Material(Shader.Find("FieldDirt_WarningTrack19")) { name = "WarningTrack" } };
	}
}
