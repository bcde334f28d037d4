/*
 * Handles player content: a CMS_HandlerInterface whose DoWork only logs and whose ShouldDownload
 * accepts every bundle, plus static helpers for player scenes. LoadPlayerBundle loads the scene
 * "Player_NNNN" from its bundle and hands back the root object "/playerHeadRoot". The texture
 * helpers find PlayerData under that root and read its jumbotron image, so they depend on a player
 * scene already being loaded. When any step finds nothing, the coroutine version falls back to a
 * silhouette from Resources, while the synchronous version returns null.
 */
using System;
using System.Collections;
using ObjectPersistence;
using UnityEngine;

namespace ContentManagementSystem
{
	public class CMS_Player : CMS_HandlerInterface
	{		
		static readonly string PLAYER_UI_TEX_FORMAT    	= "{0}_UI.unity3d";
		static readonly string PLAYER_HEAD_MODEL_FORMAT = "{0}.unity3d";
        /// <summary>
        /// Never assigned here, so both properties report false.
        /// </summary>
        private readonly bool m_alwaysProcess;
        private readonly bool m_processIfCached;

        public IEnumerator DoWork(MetaDataAssetBundle metaDataAssetBundle, AssetBundle assetBundle) 
		{
			CMS.DebugPrint("CMS_Player::DoWork()");
			
			yield break;
		}
		
		public bool ShouldDownload(MetaDataAssetBundle metaDataAssetBundle)
		{
			return true;
		}

        public bool AlwaysProcess
        {
            get { return m_alwaysProcess; }
        }

        public bool ProcessIfCached
        {
            get { return m_processIfCached; }
        }

		/// <summary>
		/// The texture arrives later through a coroutine started on CMS.Instance.
		/// </summary>
		public static void GetPlayerTexture(Player player, Action<Texture2D, Player> result)
		{
			CMS.Instance.StartCoroutine(GetPlayerTextureCo(player, result));
		}

		public static Texture2D GetCMSPlayerTexture(Player player)
		{
			Texture2D playerTexture = null;

			// Without a player bundle there is nothing to read, so null is returned.
			if (!player.AssetBundle)
			{
				return playerTexture;
			}
			
			// Reads whichever player scene root is loaded. The player argument is used only for
			// the bundle check above.
			var playerHeadRoot = GameObject.Find("/playerHeadRoot");

			if (!playerHeadRoot)
			{
				return null;
			}

			var playerData = playerHeadRoot.transform.GetComponentInChildren<PlayerData>();

			if (!playerData)
			{
				return null;
			}

			playerTexture = (Texture2D)playerData.GetJumbotronImage(-1);

			if (!playerTexture)
			{
				return null;
			}
			
			return playerTexture;
		}
		
		private static IEnumerator GetPlayerTextureCo(Player player, Action<Texture2D, Player> result)
		{
			Texture2D playerTexture = null;
			
			if (!player.AssetBundle)
			{
				//fallback to team silhouette
				playerTexture = Resources.Load<Texture2D>("/Heads/9999/Multiplayer/HeadSilhouette");
				// Every exit, fallback or not, calls result exactly once with the player passed
				// back.
				result(playerTexture, player);
				yield break;
			}
			
			var playerHeadRoot = GameObject.Find("/playerHeadRoot");

			if (!playerHeadRoot)
			{
				playerTexture = Resources.Load<Texture2D>("/Heads/9999/Multiplayer/HeadSilhouette");
				result(playerTexture, player);
				yield break;
			}

			var playerData = playerHeadRoot.transform.GetComponentInChildren<PlayerData>();

			if (!playerData)
			{
				playerTexture = Resources.Load<Texture2D>("/Heads/9999/Multiplayer/HeadSilhouette");
				result(playerTexture, player);
				yield break;
			}

			playerTexture = (Texture2D)playerData.GetJumbotronImage(-1);

			if (!playerTexture)
			{
				//fallback to team silhouette
				playerTexture = Resources.Load<Texture2D>("/Heads/9999/Multiplayer/HeadSilhouette");
				result(playerTexture, player);
				yield break;
			}
			result(playerTexture, player);
		}
		
		public static void LoadPlayerBundle(Player player, Action<GameObject, Player> callback)
		{
			CMS.Instance.StartCoroutine(LoadPlayerBundleCo(player, callback));
		}

		private static IEnumerator LoadPlayerBundleCo(Player player, Action<GameObject, Player> callback)
		{
			CMS.DebugPrint("LoadPlayerBundleCo " + player.PrintableShort());
			AssetBundle bundle = null;
			GameObject playerRoot = null;
			// Example: Id 7 gives "Player_0007", loaded from bundle "player_0007".
			var playerScene = "Player_" + player.Id.ToString("D4");

			while (CMS.Instance.UseCMS && !CMS.Instance.AssetBundleManifestLoaded() && !CMS.Instance.UseSimulationCMS)
			{
				yield return null;
			}

			// Waits for the scene load to finish before searching for its root object.
			yield return CMS.Instance.StartCoroutine(CMS.Instance.LoadAssetBundleLevelAsync(playerScene.ToLower(), playerScene, true));

			playerRoot = GameObject.Find("/playerHeadRoot");

			if (playerRoot == null)
			{
				CMS.DebugPrint("LoadPlayerBundleCo playerRoot not found");
			}
			
			// Called even when the root was not found, in which case playerRoot is null.
			callback(playerRoot, player);
		}
	}
}
