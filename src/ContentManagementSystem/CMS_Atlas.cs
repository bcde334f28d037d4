/*
 * Maps each atlas kind to a base asset name, a backend flag and a metadata bundle type, and swaps
 * replacement atlases into the UIAtlas references listed in CMS.Instance.AtlasRefs.
 * ProcessAtlasAssetBundle scans every asset name in a loaded bundle and checks prefab paths
 * against each kind's lowercased base name. It loads each match and passes its UIAtlas to
 * UpdateAtlas. UpdateAtlas finds the entry of that kind and sets its AtlasRef.replacement, first
 * unloading the main texture of any replacement already in place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ContentManagementSystem
{
	[System.Serializable]
	public class AtlasRefData
	{	
		/// <summary>
		/// The three static switches below each handle all five members; a value outside them falls
		/// through to the default return ("Unknown", true, NONE).
		/// </summary>
		public enum eAtlasTypes 
		{
		    Bats,
		    Cleats,
		    Gloves,
		    Consumables,
		    PlayerIcons
		}
		
		public eAtlasTypes	AtlasType;
		public UIAtlas		AtlasRef;
		public string		AtlasDefault;
		
		public static string AtlasName(eAtlasTypes atlasType)
		{
			switch (atlasType)
			{
		        case eAtlasTypes.Bats:
		            return "Bats_base";
		        case eAtlasTypes.Cleats:
		            return "Cleats_base";
				case eAtlasTypes.Gloves:
					return "Gloves_base";
				case eAtlasTypes.Consumables:
					return "Consumables_base";
				case eAtlasTypes.PlayerIcons:
					return "Derby3PlayerIcons_base";
		    }
			
			return "Unknown";
		}
		
		public static bool IsUsedInBackend(eAtlasTypes atlasType)
		{
			switch (atlasType)
			{
				case eAtlasTypes.Bats:
					return false;
				case eAtlasTypes.Cleats:
					return false;
				case eAtlasTypes.Gloves:
					return false;
				case eAtlasTypes.Consumables:
					return true;
				case eAtlasTypes.PlayerIcons:
					return true;
			}
			
			// A value outside the five members counts as used in the backend.
			return true;
		}

		public static MetaDataAssetBundle.eType MetaDataType(eAtlasTypes atlasType)
		{
			switch (atlasType)
			{
				case eAtlasTypes.Bats:
					return MetaDataAssetBundle.eType.INV_BATS;
				case eAtlasTypes.Cleats:
					return MetaDataAssetBundle.eType.INV_CLEATS;
				case eAtlasTypes.Gloves:
					return MetaDataAssetBundle.eType.INV_GLOVES;
				case eAtlasTypes.Consumables:
					// Consumables and PlayerIcons share the generic ATLAS type, while each
					// equipment atlas maps to its own inventory type.
					return MetaDataAssetBundle.eType.ATLAS;
				case eAtlasTypes.PlayerIcons:
					return MetaDataAssetBundle.eType.ATLAS;
			}
			
			return MetaDataAssetBundle.eType.NONE;
		}
	}
	
	public class CMS_Atlas : MonoBehaviour
	{
        public static void ProcessAtlasAssetBundle(AssetBundleData assetBundleData, AssetBundle assetBundle)
        {
			CMS.DebugPrint("CMS_Atlas, ProcessAtlasAssetBundle, assetBundleData.BundleName: " + assetBundleData.BundleName);

			if (assetBundle != null)
			{
				List<string> assetList = new List<string>(assetBundle.GetAllAssetNames());
				for (int i = 0; i < assetList.Count; i++)
				{
					string assetName = assetList[i];
					
					// Every asset name is tested against all five base names, so one path
					// containing two base names updates two entries.
					foreach (AtlasRefData.eAtlasTypes value in System.Enum.GetValues(typeof(AtlasRefData.eAtlasTypes)))
					{
						// Lowered before the substring test, e.g. "Bats_base" becomes "bats_base",
						// so a path ending in ".../bats_base.prefab" matches.
						string testString = AtlasRefData.AtlasName(value).ToLower();

						if (assetName.Contains(testString) && assetName.EndsWith("prefab"))
						{
							CMS.DebugPrint("CMS_Atlas, ProcessAtlasAssetBundle, found assetBundle (" + assetName + ") for atlas type " + testString);
							
							GameObject go = (GameObject)assetBundle.LoadAsset(assetName);
							UIAtlas temp = go.GetComponent<UIAtlas>();
							// Prefabs with no UIAtlas component are skipped.
							if (temp != null)
							{
								CMS_Atlas.UpdateAtlas(value, temp);
							}
							temp = null;
						}
					}
				}
			}
        }
		
		public static void UpdateAtlas(AtlasRefData.eAtlasTypes type, UIAtlas atlas)
		{
			CMS.DebugPrint("CMS_Atlas, UpdateAtlas, type " + type.ToString());
			
			// Find yields null when no entry has this type, and the overload below then does
			// nothing.
			AtlasRefData item = CMS.Instance.AtlasRefs.Find(x => x.AtlasType == type);
			CMS_Atlas.UpdateAtlas(item, atlas);
			
			item = null;
			atlas = null;
		}
		
		public static void UpdateAtlas(AtlasRefData atlasRefData, UIAtlas atlas)
		{
			// Acts only when an entry exists and the atlas differs, so passing the same atlas
			// again does not unload the texture it is still using.
			if (atlasRefData != null && atlasRefData.AtlasRef.replacement != atlas)
			{
				// The old replacement's texture is released before the new atlas is assigned;
				// UnloadAtlas also clears replacement, which the next step overwrites.
				if (atlasRefData.AtlasRef.replacement != null)
				{
					UnloadAtlas(atlasRefData);
				}
				
				atlasRefData.AtlasRef.replacement = atlas;
			}
		}
		
		public static void UnloadAtlas(AtlasRefData atlasRefData)
		{
			// Requires a non-null replacement with a sprite material; UpdateAtlas checks
			// replacement before calling.
			Resources.UnloadAsset(atlasRefData.AtlasRef.replacement.spriteMaterial.mainTexture);
			atlasRefData.AtlasRef.replacement = null;
			
			atlasRefData = null;
		}
	}
}
