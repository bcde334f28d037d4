/*
 * Unity component that holds the current TunableData. It loads the data from the saved file at the
 * CMS data path when that file exists, and otherwise from the bundled XML asset. Awake sets the
 * path, so it has to run before Init or UpdateFromXml with saving. UpdateFromXml replaces the data
 * and can write it back to the file.
 */
using ContentManagementSystem;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

namespace ObjectPersistence
{
	public class TunableDB : MonoBehaviour
	{
		[SerializeField]
		TextAsset m_tunableXml = null;

		public TunableData TunableData;
		
		string m_saveFileLocation;
		
		void Awake()
		{
			m_saveFileLocation = ContentManagementSystem.CMS.GetDataPath("Tunable.xml");
		}

		public void Init()
		{
			LoadLists();
		}

		public void LoadLists()
		{
			if(System.IO.File.Exists(m_saveFileLocation))
			{
				try
				{
					LoadFromFile();
				}
				catch
				{
					LoadFromText();
				}
			}
			else
			{
				LoadFromText();
			}
		}
		
		void Save()
		{
			TunableStore.SaveToFile( m_saveFileLocation, TunableData);
		}

		void LoadFromFile()
		{
			TunableData = TunableStore.LoadFromFile(m_saveFileLocation);
		}


		void LoadFromText()
		{
			TunableData = TunableStore.LoadFromTextAsset(m_tunableXml);
		}

		public void UpdateFromXml(string text, int version, bool saveToDisk)
		{
			TunableData = TunableStore.UpdateFromXml(TunableData, version, text);

			if (saveToDisk)
			{
				Save();
			}
		}
	}
}
