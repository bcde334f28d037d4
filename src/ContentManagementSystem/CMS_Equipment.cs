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

		private static Dictionary<EquipmentStore.eEquipmentType, List<int>> _allEquipmentAssets;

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
				string text = list[i];
				int num = -1;
				EquipmentStore.eEquipmentType key = EquipmentStore.eEquipmentType.Bat;
				if (text.Contains(".mat"))
				{
					string text2 = string.Empty;
					string[] array = text.Split('/');
					string[] array2 = array;
					foreach (string text3 in array2)
					{
						if (text3.Contains(".mat"))
						{
							text2 = text3.Replace(".mat", string.Empty);
							if (text2.Contains("bat"))
							{
								key = EquipmentStore.eEquipmentType.Bat;
							}
							else if (text2.Contains("glove"))
							{
								key = EquipmentStore.eEquipmentType.Glove;
							}
							else if (text2.Contains("shoes") || text2.Contains(EquipmentStore.eEquipmentType.Cleat.ToString().ToLower()))
							{
								key = EquipmentStore.eEquipmentType.Cleat;
							}
							break;
						}
					}
					if (!string.IsNullOrEmpty(text2))
					{
						text2 = text2.Replace(key.ToString().ToLower(), string.Empty);
						text2 = text2.Replace("shoes", string.Empty);
						text2 = text2.Replace("_", string.Empty);

						try
						{
							num = int.Parse(text2);

						}
						catch (Exception)
						{
							Debug.LogError("Unable to parse material id from " + text);
						}

						if (num >= 0)
						{
							_allEquipmentAssets[key].Add(num);
						}
					}
				}
				else if (text.Contains(".tga") || text.Contains(".png"))
				{
					string text4 = string.Empty;
					string[] array3 = text.Split('/');
					string[] array4 = array3;
					foreach (string text5 in array4)
					{
						if (text5.Contains(".tga") || text5.Contains(".png"))
						{
							text4 = text5.Replace(".tga", string.Empty);
							text4 = text4.Replace(".png", string.Empty);
							if (text4.Contains(EquipmentStore.eEquipmentType.Bat.ToString().ToLower()))
							{
								key = EquipmentStore.eEquipmentType.Bat;
							}
							else if (text4.Contains(EquipmentStore.eEquipmentType.Glove.ToString().ToLower()))
							{
								key = EquipmentStore.eEquipmentType.Glove;
							}
							else if (text4.Contains(EquipmentStore.eEquipmentType.Cleat.ToString().ToLower()))
							{
								key = EquipmentStore.eEquipmentType.Cleat;
							}
							break;
						}
					}
					if (!string.IsNullOrEmpty(text4))
					{
						text4 = text4.Replace(key.ToString().ToLower(), string.Empty);
						text4 = text4.Replace("_", string.Empty);
						try
						{
							num = int.Parse(text4);
						}
						catch (Exception)
						{
							Debug.LogError("Unable to parse texture id from " + text);
						}
					}
					if (num >= 0)
					{
						_allEquipmentAssets[key].Add(num);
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
			while (CMS.Instance.UseCMS && !CMS.Instance.AssetBundleManifestLoaded() && !CMS.Instance.UseSimulationCMS)
			{
				yield return null;
			}
            
			yield return CMS.Instance.LoadAssetBundleObjectAsync(EQUIPMENT, assetName.ToLower(), AssetBundleData.AssetBundleType.Equipment, delegate(AssetBundleData.AssetBundleType bundleType, UnityEngine.Object obj)
			{
				if (callback != null)
				{
					callback((!(obj == null)) ? (obj as Material) : null);
				}
			});
		}

		public static void LoadEquipmentMaterialById(EquipmentStore.eEquipmentType eqType, int id, Action<Material> callback)
		{
			bool flag = false;
			if (_allEquipmentAssets != null && _allEquipmentAssets.ContainsKey(eqType))
			{
				for (int i = 0; i < _allEquipmentAssets[eqType].Count; i++)
				{
					if (_allEquipmentAssets[eqType][i] == id)
					{
						flag = true;
						CoroutineUtil.RunRoutine(LoadEquipmentMaterialCo(string.Format("{0}_{1}", eqType.ToString().ToLower(), id), callback));
						break;
					}
				}
			}
			if (!flag && callback != null)
			{
				callback(null);
			}
		}

		public static void LoadEquipmentTexture(EquipmentStore.eEquipmentType eqType, int id, Action<Texture> callback)
		{
			bool flag = false;
			if (_allEquipmentAssets != null && _allEquipmentAssets.ContainsKey(eqType))
			{
				for (int i = 0; i < _allEquipmentAssets[eqType].Count; i++)
				{
					if (_allEquipmentAssets[eqType][i] == id)
					{
						flag = true;
						CoroutineUtil.RunRoutine(LoadEquipmentTextureCo(string.Format("{0}_{1}", eqType.ToString().ToLower(), id), callback));
					}
				}
			}
			if (!flag && callback != null)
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
					callback((!(obj == null)) ? (obj as Texture) : null);
				}
			});
		}
	}
}
