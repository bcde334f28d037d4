/*
 * Builds a per-type index of equipment ids (bat, glove, cleat) from the asset names in an
 * equipment bundle, and uses it to decide whether a material or texture for an id can be
 * requested. ProcessEquipmentAssetBundle creates the shared static collections through Init on
 * first use. It then parses each .mat, .tga or .png file name into a type and a numeric id. The
 * Load methods look the id up in that index and, on a hit, run a coroutine. The coroutine waits
 * for the asset bundle manifest and then requests "<type>_<id>" from the "equipment" bundle. When
 * the id is not indexed, or when no index exists yet, the callback receives null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ObjectPersistence;
using UnityEngine;

namespace ContentManagementSystem
{
	public class CMS_Equipment
	{
		private static readonly string EQUIPMENT = "equipment";
		
		private static Dictionary<int, Material> batMaterials;

		/// <summary>
		/// Ids found in processed bundles, keyed by type. Init creates one list per type, so
		/// _allEquipmentAssets[key] never misses. A bundle holding both a material and a texture
		/// for one id adds that id twice.
		/// </summary>
		private static Dictionary<EquipmentStore.eEquipmentType, List<int>> _allEquipmentAssets;

		/// <summary>
		/// Creates each collection only when it is null, so processing further bundles appends to
		/// the existing lists.
		/// </summary>
		private static void Init()
		{
			if (batMaterials == null)
			{
				batMaterials = new Dictionary<int, Material>();
			}
			if (_allEquipmentAssets == null)
			{
				var dictionary = new Dictionary<EquipmentStore.eEquipmentType, List<int>>();
				dictionary.Add(EquipmentStore.eEquipmentType.Bat, new List<int>());
				dictionary.Add(EquipmentStore.eEquipmentType.Glove, new List<int>());
				dictionary.Add(EquipmentStore.eEquipmentType.Cleat, new List<int>());
				_allEquipmentAssets = dictionary;
			}
		}

		public static void ProcessEquipmentAssetBundle(AssetBundleData assetBundleData, AssetBundle assetBundle)
		{
			Init();
			var list = assetBundle.GetAllAssetNames().ToList();
			for (int i = 0; i < list.Count; i++)
			{
				string assetName = list[i];
				int equipmentId = -1;
				// Defaults to Bat, so a file name matching none of the keywords is filed as a bat.
				EquipmentStore.eEquipmentType key = EquipmentStore.eEquipmentType.Bat;
				if (assetName.Contains(".mat"))
				{
					string materialName = string.Empty;
					// Only the first path segment containing ".mat" is examined.
					foreach (string pathPart in assetName.Split('/'))
					{
						if (pathPart.Contains(".mat"))
						{
							materialName = pathPart.Replace(".mat", string.Empty);
							if (materialName.Contains("bat"))
							{
								key = EquipmentStore.eEquipmentType.Bat;
							}
							else if (materialName.Contains("glove"))
							{
								key = EquipmentStore.eEquipmentType.Glove;
							}
							else if (materialName.Contains("shoes") || materialName.Contains(EquipmentStore.eEquipmentType.Cleat.ToString().ToLower()))
							{
								key = EquipmentStore.eEquipmentType.Cleat;
							}
							break;
						}
					}
					if (!string.IsNullOrEmpty(materialName))
					{
						// Strips the type word, "shoes" and underscores to leave the id, e.g.
						// "glove_15" → "_15" → "15", and "shoes_7" → "_7" → "7".
						materialName = materialName.Replace(key.ToString().ToLower(), string.Empty);
						materialName = materialName.Replace("shoes", string.Empty);
						materialName = materialName.Replace("_", string.Empty);

						try
						{
							// Any other leftover characters make the parse fail. An error is
							// logged and equipmentId stays -1, so nothing is added.
							equipmentId = int.Parse(materialName);

						}
						catch (Exception)
						{
							Debug.LogError("Unable to parse material id from " + assetName);
						}

						if (equipmentId >= 0)
						{
							_allEquipmentAssets[key].Add(equipmentId);
						}
					}
				}
				else if (assetName.Contains(".tga") || assetName.Contains(".png"))
				{
					string textureName = string.Empty;
					foreach (string pathPart in assetName.Split('/'))
					{
						if (pathPart.Contains(".tga") || pathPart.Contains(".png"))
						{
							// Example: "bat_3.png" → "bat_3" → key Bat → after stripping, "3".
							textureName = pathPart.Replace(".tga", string.Empty);
							textureName = textureName.Replace(".png", string.Empty);
							if (textureName.Contains(EquipmentStore.eEquipmentType.Bat.ToString().ToLower()))
							{
								key = EquipmentStore.eEquipmentType.Bat;
							}
							else if (textureName.Contains(EquipmentStore.eEquipmentType.Glove.ToString().ToLower()))
							{
								key = EquipmentStore.eEquipmentType.Glove;
							}
							else if (textureName.Contains(EquipmentStore.eEquipmentType.Cleat.ToString().ToLower()))
							{
								key = EquipmentStore.eEquipmentType.Cleat;
							}
							break;
						}
					}
					if (!string.IsNullOrEmpty(textureName))
					{
						textureName = textureName.Replace(key.ToString().ToLower(), string.Empty);
						textureName = textureName.Replace("_", string.Empty);
						try
						{
							equipmentId = int.Parse(textureName);
						}
						catch (Exception)
						{
							Debug.LogError("Unable to parse texture id from " + assetName);
						}
					}
					// Still -1 when no segment matched or the parse failed.
					if (equipmentId >= 0)
					{
						_allEquipmentAssets[key].Add(equipmentId);
					}
				}
			}
			StringBuilder stringBuilder = new StringBuilder("!!!!!!! ALL LOADED EQUIPMENT !!!!!!!");
			foreach (KeyValuePair<EquipmentStore.eEquipmentType, List<int>> allEquipmentAsset in _allEquipmentAssets)
			{
				stringBuilder.AppendFormat("\n- {0}:", allEquipmentAsset.Key.ToString());
				foreach (int item in allEquipmentAsset.Value)
				{
					stringBuilder.AppendFormat("\n\t- {0}", item);
				}
			}
		}

		private static IEnumerator LoadEquipmentMaterialCo(string assetName, Action<Material> callback)
		{
			// Yields one frame at a time only while CMS is on, simulation is off and the manifest
			// is not loaded. Otherwise the coroutine proceeds at once.
			while (CMS.Instance.UseCMS && !CMS.Instance.AssetBundleManifestLoaded() && !CMS.Instance.UseSimulationCMS)
			{
				yield return null;
			}
            
			yield return CMS.Instance.LoadAssetBundleObjectAsync(EQUIPMENT, assetName.ToLower(), AssetBundleData.AssetBundleType.Equipment, delegate(AssetBundleData.AssetBundleType bundleType, UnityEngine.Object obj)
			{
				if (callback != null)
				{
					// Null is passed both when nothing loaded and when the loaded object is not a
					// Material.
					callback((!(obj == null)) ? (obj as Material) : null);
				}
			});
		}

		/// <summary>
		/// Returns at once. On a hit the callback runs later from the coroutine, e.g. Glove 15
		/// requests "glove_15". On a miss, or before any bundle was processed, it runs
		/// synchronously with null.
		/// </summary>
		public static void LoadEquipmentMaterialById(EquipmentStore.eEquipmentType eqType, int id, Action<Material> callback)
		{
			bool found = false;
			if (_allEquipmentAssets != null && _allEquipmentAssets.ContainsKey(eqType))
			{
				for (int i = 0; i < _allEquipmentAssets[eqType].Count; i++)
				{
					if (_allEquipmentAssets[eqType][i] == id)
					{
						found = true;
						CoroutineUtil.RunRoutine(LoadEquipmentMaterialCo(string.Format("{0}_{1}", eqType.ToString().ToLower(), id), callback));
						break;
					}
				}
			}
			if (!found && callback != null)
			{
				callback(null);
			}
		}

		/// <summary>
		/// Same lookup as the material loader, but the callback receives a Texture.
		/// </summary>
		public static void LoadEquipmentTexture(EquipmentStore.eEquipmentType eqType, int id, Action<Texture> callback)
		{
			bool found = false;
			if (_allEquipmentAssets != null && _allEquipmentAssets.ContainsKey(eqType))
			{
				for (int i = 0; i < _allEquipmentAssets[eqType].Count; i++)
				{
					if (_allEquipmentAssets[eqType][i] == id)
					{
						found = true;
						CoroutineUtil.RunRoutine(LoadEquipmentTextureCo(string.Format("{0}_{1}", eqType.ToString().ToLower(), id), callback));
					}
				}
			}
			if (!found && callback != null)
			{
				callback(null);
			}
		}

		private static IEnumerator LoadEquipmentTextureCo(string assetName, Action<Texture> callback)
		{
			AssetBundle bundle = null;
			while (CMS.Instance.UseCMS && !CMS.Instance.AssetBundleManifestLoaded() && !CMS.Instance.UseSimulationCMS)
			{
				yield return null;
			}
            
			yield return CMS.Instance.LoadAssetBundleObjectAsync(EQUIPMENT, assetName.ToLower(), AssetBundleData.AssetBundleType.Equipment, delegate(AssetBundleData.AssetBundleType bundleType, UnityEngine.Object obj)
			{
				if (callback != null)
				{
					// Null is passed both when nothing loaded and when the object is not a
					// Texture.
					callback((!(obj == null)) ? (obj as Texture) : null);
				}
			});
		}
	}
}
