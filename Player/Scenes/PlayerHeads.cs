// What the player bundles' scenes (Player_NNNN, loaded additively from bundle player_nnnn) share: playerHeadRoot with the
// player's PlayerData, its head art taken from the bundle, and the head the CMS swaps onto the player model, LOD0 to LOD3.
using AssetBundles;
using UnityEngine;

public static partial class Scenes
{
	private static void PlayerHead(int playerId, PlayerData.FacialHairType facialHair, Color facialHairColor)
	{
		string id = playerId.ToString("0000"), error;
		GameObject root = new GameObject("playerHeadRoot");
		PlayerData data = root.AddComponent<PlayerData>();
		data.PlayerId = (uint)playerId;
		data.facialHair = facialHair;
		data.facialHairColor = facialHairColor;
		LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle("player_" + id, out error);
		if (bundle != null) data.PlayerHeadTex = bundle.m_AssetBundle.LoadAsset<Texture2D>("Player_" + id + "_Head");

		GameObject head = new GameObject("Head_" + id);
		head.transform.SetParent(root.transform, false);
		head.AddComponent<LODGroup>();
		GameObject lods = new GameObject("Player_Full_LOD");
		lods.transform.SetParent(head.transform, false);
		for (int i = 0; i < 4; i++)
		{
			GameObject lod = new GameObject(head.name + "_LOD" + i);
			lod.transform.SetParent(lods.transform, false);
			lod.AddComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh { name = lod.name };
		}
	}
}
