/*
 * Holds the stadium list parsed from XML and drives loading of a stadium level. StadiumDB, a
 * MonoBehaviour, owns a StadiumStore whose list is null until Init or UpdateFromXml loads a
 * document, so lookups must come after one of them. LoadStadium runs as a coroutine: it loads the
 * level from an asset bundle by a zero-padded name and waits for CMS_Stadium to set it up. It then
 * starts marking non-exempt meshes static and unloading unused assets. UpdateFromXml replaces the
 * whole list and records the version.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using ContentManagementSystem;
using System.Collections;

namespace ObjectPersistence
{
	public class StadiumDB : MonoBehaviour
	{
		private StadiumStore m_stadiumStore = new StadiumStore();
		[SerializeField] 
		private TextAsset m_stadiumsTextAsset;
		
		/// <summary>
		/// Returns the store's own list, so changes made through it change the database.
		/// </summary>
		public List<StadiumDBData> Stadiums{ get { return m_stadiumStore.Stadiums;}}
		public void Init()
		{
			m_stadiumStore.LoadFromTextAsset(m_stadiumsTextAsset);
		}
		
		/// <summary>
		/// Every stadium is replaced by those in text, and the store also pushes the new id list to
		/// ArcadeObjectivesManager.
		/// </summary>
		public void UpdateFromXml(string text, int version, bool saveToDisk)
		{
			m_stadiumStore.UpdateFromXml(text, version);
			if(saveToDisk)
			{
			}
		}
               
        /// <summary>
        /// Must be run through StartCoroutine. The level load is awaited, but the batching
        /// coroutine is only started, so the caller resumes before unused assets are unloaded.
        /// </summary>
        public IEnumerator LoadStadium(int id)
        {
			Debug.Log ("LoadStadium called, id: " + id);
			StadiumDBData stadium = GetStadiumById(id);
			yield return StartCoroutine(LoadLocalStadium(id));
          
			StartCoroutine(ProcessStaticBatching());
		}
		
		private IEnumerator ProcessStaticBatching()
		{
			// Compared with the exact GameObject name, case-sensitive; every other mesh found is
			// marked static.
			List<string> exemptionList = new List<string> 
			{
				"Target2x",
				"Target3x",
				"Target5x",
				"HRD_Flag_waving",
				"HomePlate",
				"PlayerShadow",
				"ShadowPlane",
				"BlobShadow",
				"RenderTextureCamera"
			};
			
			// Picks up active MeshRenderers in every loaded scene, not only those of the stadium
			// just loaded.
			MeshRenderer[] meshRenders = FindObjectsOfType(typeof(MeshRenderer)) as MeshRenderer[];
			
			List<GameObject> objsToBatch = new List<GameObject>();
			foreach(MeshRenderer mr in meshRenders)
			{
                bool exempt = exemptionList.Contains(mr.name);
				if(exempt == false)
				{
					objsToBatch.Add(mr.gameObject);
					mr.gameObject.isStatic = true;
				}
			}

			yield return Resources.UnloadUnusedAssets();
		}
		
        private IEnumerator LoadLocalStadium(int stadiumId)
        {
            string stadiumName = string.Format(CMS_Stadium.STADIUM_DATA_FORMAT, stadiumId);
			// Pads the id to four digits after the underscore: 7 gives Stadium_0007, 42 gives
			// Stadium_0042 and 123 gives Stadium_0123, while 1000 gives Stadium_01000.
			stadiumName = "Stadium_000" + stadiumId;
			if(stadiumId > 99)
			{
				stadiumName = "Stadium_0" + stadiumId;
			}
			else if(stadiumId > 9)
			{
				stadiumName = "Stadium_00" + stadiumId;
			}
			
            // The asset bundle is looked up by the lowercased form of the level name.
            yield return StartCoroutine(CMS.Instance.LoadAssetBundleLevelAsync(
                 stadiumName.ToLower(), stadiumName, true));
			
			// Runs only once the level load coroutine has finished.
			yield return StartCoroutine(CMS_Stadium.SetupLoadedStadium(stadiumId));
        }
		
		public void LoadStadiumPreviewImage(string assetName, Texture2D previewTexture)
		{
		}
		
		#region stadium management
		public void FreeTextures()
		{
			foreach(StadiumDBData stadium in m_stadiumStore.Stadiums)
			{
				stadium.UnloadTextures();
			}
		}

		/// <summary>
		/// When id is missing, falls back to the first stadium and logs an error. It returns null
		/// only when the list is empty. With ids 3 and 5 loaded, asking for 9 returns stadium 3.
		/// With duplicate ids, the first match wins.
		/// </summary>
		public StadiumDBData GetStadiumById(int id)
		{
			StadiumDBData stadiumData = m_stadiumStore.Stadiums.Find(x => x.Id == id);
			
			if(stadiumData == null)
			{
				if(m_stadiumStore.Stadiums.Count == 0)
				{
					Debug.LogError("Failed to load stadium id " + id + " ... actually, you have no stadiums!");
				}
				else
				{
					stadiumData = m_stadiumStore.Stadiums[0];
					Debug.LogError("Failed to load stadium id " + id + ", forcing to stadium id " + stadiumData.Id);
				}
			}

			return stadiumData;
		}
		
		/// <summary>
		/// Unlike GetStadiumById there is no fallback: an unknown id gives "Unknown".
		/// </summary>
		public string GetStadiumNameFromID(int id)
		{
			string name = "Unknown";
			
			StadiumDBData stadiumData = m_stadiumStore.Stadiums.Find(x => x.Id == id);
			if(stadiumData != null)
			{
				name = stadiumData.Name;
			}
			
			return name;
		}
		
		public void PrintAll()
		{
			foreach(StadiumDBData stadium in m_stadiumStore.Stadiums)
			{
				stadium.Print();
			}
		}
		
		public List<int> GetStadiumIdsList()
		{
			List<int> list = new List<int>();
			for(int i = 0; i < m_stadiumStore.Stadiums.Count; i++)
			{
				list.Add(m_stadiumStore.Stadiums[i].Id);
			}
			
			return list;
		}
		
		/// <summary>
		/// Ids not in the list are ignored without any log.
		/// </summary>
		public void AddStadiumSale(int id, SaleData sale)
		{
			StadiumDBData stadiumData = m_stadiumStore.Stadiums.Find(x => x.Id == id);
			if(stadiumData != null)
			{
				stadiumData.AddSale(sale);
			}
		}
		#endregion
		
	}
	
	/// <summary>
	/// Version stays -1 after LoadFromTextAsset and changes only through UpdateFromXml.
	/// </summary>
	public class StadiumStore
	{
		private List<StadiumDBData> m_stadiums;
		private int m_version = -1;
		
		public int Version { get{ return m_version;} }
		
		public List<StadiumDBData> Stadiums { get { return m_stadiums; } }
		
		public void LoadFromTextAsset(TextAsset asset)
		{
			XDocument xdoc = XDocument.Parse(asset.text);
			LoadFromDocument(xdoc);
		}

		private void LoadFromDocument(XDocument document)
		{
			// Builds a new list instead of merging. If the root element is not Stadiums, Element
			// returns null and the Elements call throws NullReferenceException.
			m_stadiums = document.Element("Stadiums")
									.Elements("Stadium")
									.Select(stadiumElement => CreateStadium(stadiumElement)).ToList();
   		}

		private StadiumDBData CreateStadium(XElement stadiumElement)
		{
			StadiumDBData stadiumData = new StadiumDBData(stadiumElement);
 			return stadiumData;
		}
		
		public void UpdateFromXml(string text, int version)
		{
			XDocument xdoc = XDocument.Parse(text);
			LoadFromDocument(xdoc);
			m_version = version;
			// Runs after the list has been replaced, so the manager receives the new ids; the
			// text-asset load does not make this call.
			ArcadeObjectivesManager.Instance.UpdateNumberOfStadiums(GetStadiumIdsList());
		}
		
		public List<int> GetStadiumIdsList()
		{
			List<int> list = new List<int>();
			for(int i = 0; i < m_stadiums.Count; i++)
			{
				list.Add(m_stadiums[i].Id);
			}
			
			return list;
		}
		
		public StadiumDBData GetStadiumByTeamId(int teamId)
		{
			// Gives the first stadium with that team, or null.
			return m_stadiums.FirstOrDefault(stadium => stadium.TeamId == teamId);
		}
		
		public List<StadiumDBData> GetStadiumsByLeague(string league)
		{
			// Stadiums without a Team are skipped, and league must equal the string form of
			// Team.League exactly.
			return m_stadiums.Where(stadium => stadium.Team != null && stadium.Team.League.ToString() == league).ToList();
		}
		
		public List<StadiumDBData> GetStadiumsByDivision(string league, string division)
		{
			return m_stadiums.Where(stadium => stadium.Team != null && stadium.Team.League.ToString() == league && stadium.Team.Division == division).ToList();
		}
	}
}
