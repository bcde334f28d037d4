/*
 * Prepares a loaded stadium scene and caches preview textures. SetupLoadedStadium finds
 * "/stadiumRoot" and enables the Arcade or Authentic child of its GameModes object. It swaps or
 * removes geometry tagged for weaker devices and waits for ScreenManager to restore textures. On
 * low-spec devices it then replaces field and ad shaders. ProcessStadiumPreviewsAssetBundle stores
 * every texture of a previews bundle in a static dictionary keyed by a trimmed file name and sets
 * previewsSetup. GetStadiumTexture and GetTexture read that dictionary and return null on a miss.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ObjectPersistence;
using UnityEngine;

namespace ContentManagementSystem
{
	public class CMS_Stadium
	{
		/// <summary>
		/// Example: id 12 formats to "Stadium_0012.unity3d".
		/// </summary>
		public static readonly string STADIUM_DATA_FORMAT      	= "Stadium_{0:D4}.unity3d";

		public const string FULL    	= "full";
		public const string PREVIEW     = "preview";

		/// <summary>
		/// Set once any previews bundle has been processed, even one with no textures; it is never
		/// reset here.
		/// </summary>
		public static bool previewsSetup = false;

		/// <summary>
		/// The first texture stored under a name is kept, and later duplicates are ignored.
		/// </summary>
		private static Dictionary<string, Texture2D> previewDictionary = new Dictionary<string, Texture2D>();

		public static IEnumerator SetupLoadedStadium(int id)
		{
			var stadiumRoot = GameObject.Find("/stadiumRoot");
			EnableStadiumGameObjects(stadiumRoot);
			
			//For the lower spec devices, we need to swap out the geometry
			var lowSpecGeomReplacement = GameObject.FindGameObjectsWithTag("LowSpecFakeGeo");
			foreach(var go in lowSpecGeomReplacement)
			{
				// Fake geometry is active only on devices that are not high-end Android.
				go.SetActive(!SetRenderQuality.HighEndAndroidDevice());
			}

			//For the lower spec devices, we need to delete ALL the geometry with this tag
			if(!SetRenderQuality.HighEndAndroidDevice())
			{
				var destroys = GameObject.FindGameObjectsWithTag("LowSpecCull");
				foreach(var go in destroys)
				{
					GameObject.Destroy(go);
				}
				
				var flippers = GameObject.FindObjectsOfType<TextureFlipper>();
				for(int i = 0; i < flippers.Length; i++)
				{
					// Only flippers named exactly "Crowd" are disabled.
					if(flippers[i].name == "Crowd")
					{
						flippers[i].enabled = false;
					}
				}
			}

			// The shader swap below runs only after the texture restore has finished.
			yield return ScreenManager.Instance.StartCoroutine(ScreenManager.Instance.RestoreTextures(false));
            
			//I I also need to specifically switch all the stadium shaders if this is a low spec device.
			if(SetRenderQuality.IsLowSpecDevice())
			{
				Debug.Log("!!!! Is Low Spec. Look for shaders.");
				int lodTo = 2;//lowest setting. Not using 1 for lod1 cause we don't seem to have that swap differentiation.
				Shader replacementShader = TextureLibrary.GetShaderReference(ShaderReference.ShaderRefType.GrassBlend);
				Shader replacementShaderDirt = TextureLibrary.GetShaderReference(ShaderReference.ShaderRefType.FieldDirtBlend);
				Shader replacementShaderDirtWarning = TextureLibrary.GetShaderReference(ShaderReference.ShaderRefType.FieldDirtWarningTrack);
				Shader replacementShaderAdDecal = Shader.Find("Mobile/Diffuse");
				if(replacementShader == null)
				{
					Debug.Log("!!!Cant find FieldGrass_BlendDirection19_LOD2 shader");
				}
				if(replacementShaderDirt == null)
				{
					Debug.Log("!!!Cant find FieldDirt_BlendMask19_LOD2 shader");
				}
				if(replacementShaderDirtWarning == null)
				{
					Debug.Log("!!!Cant find FieldDirt_WarningTrack19_LOD1 shader");
				}
				var meshies = stadiumRoot.GetComponentsInChildren<MeshRenderer>();
				foreach(var mr in meshies)
				{
					// Renderer.materials returns per-renderer material instances, so these changes
					// stay on this stadium's renderers. The first matching name test decides each
					// material.
					foreach(var mat in mr.materials)
					{
						if(mat.shader.name.Contains("FieldGrass_Blend"))
						{
							mat.shader = replacementShader;
							// Copies the original base grass color into the replacement shader's
							// _Color0 so the field keeps its tint.
							mat.SetColor("_Color0", mat.GetColor("_BaseGrassColor"));
						}
						else if(mat.shader.name.Contains("FieldDirt_Warning"))
						{
							mat.shader = replacementShaderDirtWarning;
						}
						else if(mat.shader.name.Contains("FieldDirt_Blend"))
						{
							mat.shader = replacementShaderDirt;
						}
						else if(mat.shader.name.Contains("AdDecalShader"))
						{
							mat.shader = replacementShaderAdDecal;
						}
					}
				}
			}
			
			yield return null;
		}

		private static IEnumerator ManuallyUnloadAssets()
		{
			Debug.Log("ManuallyUnloadAssets called");
			UIDrawCall.ReleaseInactive();
			yield return new WaitForEndOfFrame();
			
			Resources.UnloadUnusedAssets();
		}
		
		private static IEnumerator SetupAdboards(GameObject stadiumRoot, int id)
		{
			StadiumData metaData = stadiumRoot.transform.GetComponentInChildren<StadiumData>();

			if (metaData.Adboards != null)
			{
				List<Texture2D> adboardTextures = new List<Texture2D>();

				List<string> texNames = metaData.Adboards.Select(x => x.Material.name).ToList();
				
				yield return null;
				
				foreach (Adboard adboard in metaData.Adboards)
				{
					var adTex = adboardTextures.Find(new Predicate<Texture2D>(x => x.name == adboard.Material.name));

					if (adTex == null)
					{
						adboard.Material.mainTexture = adboard.DefaultTex;
					}
					else
					{
						adboard.Material.mainTexture = adTex;
					}
				}
			}
		}

		private static void EnableStadiumGameObjects(GameObject stadiumRoot)
		{
			var stadiumOnEnable = stadiumRoot.GetComponent<StadiumEnableOnLoad>();
			// Only the entry named "GameModes" is acted on. Its Arcade child is enabled in arcade
			// mode and its Authentic child otherwise; other entries are left as they are.
			foreach (var stadiumGameObject in stadiumOnEnable.EnableOnLoad)
			{
				if (stadiumGameObject.name == "GameModes")
				{
					if (GameMode.GetGameMode() == eGameMode.Arcade)
					{
						stadiumGameObject.transform.Find("Arcade").gameObject.SetActive(true);
					}
					else
					{
						stadiumGameObject.transform.Find("Authentic").gameObject.SetActive(true);
					}
				}
			}
		}

		public static IEnumerator LoadUITextures(StadiumDBData stadium)
		{
			List<Texture2D> textures = new List<Texture2D>();

			string[] names = new string[] {
				stadium.GetTextureName(StadiumDBData.eTextureType.ArcadeBanner),
				stadium.GetTextureName(StadiumDBData.eTextureType.DerbyBG),
				stadium.GetTextureName(StadiumDBData.eTextureType.Preview)
			};
			yield return null;
		}

		public static void LoadStadiumPreviewTexture(string assetName, Texture2D previewTexture)
		{
			// Keeps the path from the first keyword found, in the order tested. Example:
			// "assets/previews/stadium_0012_full.png" → "stadium_0012_full.png" → stored as
			// "stadium_0012_full", which is the key GetStadiumTexture(12, FULL) builds.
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
				// With no keyword, the file name after the last slash is used. A path with no
				// slash gives -1 + 1 = 0, so the whole string is kept.
				startPosition = assetName.LastIndexOf("/") + 1;
			}

			string texName = assetName.Substring(startPosition);

			SaveTextureToDictionary(texName, previewTexture);
		}

		private static void SaveTextureToDictionary(string assetName, Texture2D previewTexture)
		{
			// Cuts at the first dot, so any later dots in a name are lost as well as the
			// extension.
			assetName = assetName.Split('.')[0];

			if (!previewDictionary.ContainsKey(assetName))
			{
				previewDictionary.Add(assetName, previewTexture);
			}
		}

		public static Texture2D GetStadiumTexture(int stadiumId, string imageType)
		{
			// Pads the id to four digits to match the stored names.
			string textureName = string.Format("stadium_{0}_{1}", stadiumId.ToString("0000"), imageType);
			return GetTextureFromDictionary(textureName);
		}

		public static Texture2D GetTexture(string textureName)
		{
			return GetTextureFromDictionary(textureName);
		}

		private static Texture2D GetTextureFromDictionary(string textureName)
		{
			if (previewDictionary.ContainsKey(textureName))
			{
				return previewDictionary[textureName];
			}

			return null;
		}

		public static void ProcessStadiumPreviewsAssetBundle(AssetBundleData assetBundleData, AssetBundle assetBundle)
		{
			List<string> assetList = new List<string>(assetBundle.GetAllAssetNames());

			for (int i = 0; i < assetList.Count; i++)
			{
				string assetName = assetList[i];

				Texture2D previewTexture = assetBundle.LoadAsset(assetName) as Texture2D;

				if (previewTexture != null)
				{
					LoadStadiumPreviewTexture(assetName, assetBundle.LoadAsset(assetName) as Texture2D);
				}
				else
				{
					// Assets that are not textures are only logged.
					Debug.Log("ProcessStadiumPreviewsAssetBundle called, previewTexture == null for assetName: " + assetName);
				}
			}

			previewsSetup = true;
		}
	}
}
