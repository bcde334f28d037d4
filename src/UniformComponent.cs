using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ObjectPersistence;


public class UniformComponent : MonoBehaviour
{
	
	private Texture m_uniformTexture,
					m_pantsTexture;
	
	private Texture2D m_decalTexture;

	private Texture m_nameTexture;

	private bool m_ownsUniformTexture;

	private IEnumerable<Material> getMaterial(Renderer renderer) {
		return renderer.materials.Where(x => x.name.StartsWith("RBI") || x.name.StartsWith("Helmet"));
	}

	public void UpdateJersey(string uniformResourceName, int number)
	{
		if (m_uniformTexture && m_ownsUniformTexture)
		{
			
			#if UNITY_EDITOR
			DestroyImmediate(m_uniformTexture, true);
			#else
			Destroy(m_uniformTexture);
			#endif
			m_uniformTexture = null;
		}
		if (m_decalTexture)
		{
			#if UNITY_EDITOR
			DestroyImmediate (m_decalTexture, true);
			#else
			Destroy (m_decalTexture);
			#endif
			m_decalTexture = null;
		}
		
		UniformTexture playerUniform = (UniformTexture)Resources.Load(uniformResourceName, typeof(UniformTexture));
		UpdateJersey(playerUniform, number);
	}
	public void UpdateJersey(UniformTexture playerUniform, int number)
	{
		if (m_uniformTexture && m_ownsUniformTexture)
		{
			#if UNITY_EDITOR
			DestroyImmediate (m_uniformTexture, true);
			#else
			Destroy (m_uniformTexture);
			#endif
			m_uniformTexture = null;
		}
		if (m_decalTexture)
		{
			Destroy (m_decalTexture);
			m_decalTexture = null;
		}

		CreateUniformTexture (playerUniform, number, out m_uniformTexture, out m_decalTexture);
		m_ownsUniformTexture = true;
		
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		
		foreach (Renderer t in renderers)
		{
			foreach (Material t2 in getMaterial(t))
			{
				if (t.name.ToUpper().Contains("UNDERARMOUR"))
					continue;

				t2.mainTexture = m_uniformTexture;

				if (!t.name.ToUpper().Contains("PANTS"))
				{
					t2.SetTexture("_DecalTex", m_decalTexture);
				}
			}
		}
	}
	
	public void UpdateJersey(Texture2D jerseyTexture, Texture2D pantsTexture) 
	{
		if (m_uniformTexture)
		{
			m_uniformTexture = null;
		}
		if (m_pantsTexture)
		{
			m_pantsTexture = null;
		}
		if (m_decalTexture)
		{
			#if UNITY_EDITOR
			DestroyImmediate (m_decalTexture, true);
			#else
			Destroy (m_decalTexture);
			#endif
			m_decalTexture = null;
		}
		
		m_uniformTexture = jerseyTexture;
		m_ownsUniformTexture = false;
		m_pantsTexture = pantsTexture;
		
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		
		foreach (Renderer t in renderers)
		{
			foreach (Material t2 in getMaterial(t))
			{
				if (t.name.ToUpper().Contains("UNDERARMOUR"))
					continue;

				if (t2.name.Contains ("jersey"))
				{
					t2.mainTexture = m_uniformTexture;
					
				}
				else if (t2.name.Contains ("pants"))
				{
					t2.mainTexture = m_pantsTexture;
				}
			}
		}
	}
	
	public void UpdateJersey(TeamUniformAsset uniformAsset)
	{
		if (m_uniformTexture)
		{	
			m_uniformTexture = null;
		}
		if (m_pantsTexture)
		{	
			m_pantsTexture = null;
		}
		if (m_decalTexture)
		{
			#if UNITY_EDITOR
			DestroyImmediate (m_decalTexture, true);
			#else
			Destroy (m_decalTexture);
			#endif
			m_decalTexture = null;
		}
		
		m_uniformTexture = uniformAsset.FullBodyTexture;
		m_ownsUniformTexture = false;
		m_pantsTexture = uniformAsset.PantTexture;
		
		bool isTShirt = (uniformAsset.JerseyCut != 2);

		ObjectPersistence.UniformData.PantStyle pantStyle = DatabaseManager.ActiveUser.GetActivePantStyle ();

		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);

		foreach (Renderer t in renderers)
		{
			foreach (Material t2 in getMaterial(t))
			{
				if (t.name.ToUpper().Contains("UNDERARMOUR"))
					continue;

				if (t2.name.Contains ("jersey"))
				{
					t2.mainTexture = m_uniformTexture;
					t2.SetTexture ("_BumpMap", uniformAsset.FullBodyBumpMap);

					if (t.name.ToUpper().Contains("BUTTONUP"))
					{
						t.gameObject.SetActive(isTShirt);
					}
					else
					{
						t.gameObject.SetActive(!isTShirt);
					}
				}
				else if (t2.name.Contains ("pants"))
				{
					t2.mainTexture = m_pantsTexture;

					if (t.name.ToUpper().Contains("FULL"))
					{
						t.gameObject.SetActive (pantStyle == ObjectPersistence.UniformData.PantStyle.Full);
					}
					else if (t.name.ToUpper().Contains("HALF"))
					{
						t.gameObject.SetActive (pantStyle == ObjectPersistence.UniformData.PantStyle.Half);
					}
				}
			}
		}
	}
	
	public void SetNameAndNumberTexture(Texture nameTexture)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		
		foreach (Renderer t in renderers)
		{
			foreach (Material t2 in getMaterial(t))
			{
				if (t2.name.Contains ("jersey") && nameTexture != null)
				{
					t2.SetTexture("_NameTex", nameTexture);
				}
			}
		}
	}
	
	public void SetUniformAssetData(TeamUniformAsset uniformAsset, Player playerMetaData)
	{
		if (uniformAsset == null) 
		{
			Debug.Log("**UNIFORM IS NULL");
			return;
		}

		UpdateJersey(uniformAsset);
		
		if (m_nameTexture)
		{
			Destroy (m_nameTexture);
		}
		m_nameTexture = UniformLetterGenerator.CreateUniformLetters(
			uniformAsset,
			playerMetaData);
		
		SetNameAndNumberTexture (m_nameTexture);
	}

	public static void CreateUniformTexture(UniformTexture playerUniform,
	                                         int number,
	                                         out Texture uniformTex,
	                                         out Texture2D decalTex)
	{
		uniformTex = playerUniform.CreateTexture(false, false, true);

		decalTex = playerUniform.CreateDecalTexture(intToIntArray(number), false, false, true);
	}

	public static void CreateUniformTexture(UniformTexture playerUniform,
	                                         int number,
	                                         bool returnRenderTexture,
	                                         out Texture uniformTex,
	                                         out Texture2D decalTex)
	{
		uniformTex = playerUniform.CreateTexture(false, false, returnRenderTexture);

		decalTex = playerUniform.CreateDecalTexture(intToIntArray(number), false, false, false);
	}
	
	public static int[] intToIntArray(int temp)
	{
		return temp.ToString().ToCharArray().Select(x => (int)char.GetNumericValue(x)).ToArray();
	}
}
