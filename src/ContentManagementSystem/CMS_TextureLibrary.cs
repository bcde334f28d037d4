/*
 * Registers a loaded bundle's assets with TextureLibrary. Each asset that loads as a Texture2D is
 * stored under a name trimmed from its path. Otherwise, an asset that loads as a TeamUniformAsset
 * is stored under its file name without ".asset". Assets of any other type are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ContentManagementSystem
{
	public class CMS_TextureLibrary : MonoBehaviour
	{
		public static void ProcessAssetBundle(AssetBundleData assetBundleData, AssetBundle assetBundle)
		{		
			List<string> assetList = assetBundle.GetAllAssetNames().ToList();

			for (int i = 0; i < assetList.Count; i++)
			{
				string 	assetName 	= assetList[i];	
				
				Texture2D texture = assetBundle.LoadAsset(assetName) as Texture2D;
				
				if (texture != null)
				{
					// Trimmed by LoadTexture from the first of stadium_, player_, bat_, glove_,
					// cleat_ or pack-, else after the last slash.
					LoadTexture(assetName, assetBundle.LoadAsset(assetName) as Texture2D);
				}
				else
				{
					// Uniforms are tried only for assets that did not load as textures.
					TeamUniformAsset asset = assetBundle.LoadAsset(assetName) as TeamUniformAsset;
					if (asset != null)
					{
						SaveUniformAsset(assetName, asset);
					}
				}
			}
		}

		public static void LoadTexture(string assetName, Texture2D previewTexture)
		{
			int startPosition = 0;
			if (assetName.Contains("stadium_"))
			{
				startPosition = assetName.IndexOf("stadium_");
			}
			else if (assetName.Contains("player_"))
			{
				startPosition = assetName.IndexOf("player_");
			}
			else if (assetName.Contains("bat_"))
			{
				startPosition = assetName.IndexOf("bat_");
			}
			else if (assetName.Contains("glove_"))
			{
				startPosition = assetName.IndexOf("glove_");
			}
			else if (assetName.Contains("cleat_"))
			{
				startPosition = assetName.IndexOf("cleat_");
			}
			else if (assetName.Contains("pack-"))
			{
				startPosition = assetName.IndexOf("pack-");
			}
			else
			{
				startPosition = assetName.LastIndexOf("/") + 1;
			}

			string texName = assetName.Substring(startPosition);

			// No extension is removed in this class, so the name is passed on with its suffix,
			// e.g. "bat_3.png".
			SaveTextureToDictionary(texName, previewTexture);
		}

		private static void SaveUniformAsset(string assetName, TeamUniformAsset asset)
		{
			// Example: "assets/uniforms/team_05.asset" → "team_05".
			int startPosition = assetName.LastIndexOf("/") + 1;
			string assetPath = assetName.Substring(startPosition).Replace(".asset", string.Empty);
			TextureLibrary.SaveUniformAsset(assetPath, asset);
		}

		private static void SaveTextureToDictionary(string assetName, Texture2D previewTexture)
		{
			TextureLibrary.SaveTextureToDictionary(assetName, previewTexture);
		}
	}
}
