/*
 * Loads the localization strings for the current language, preferring a saved file under the
 * store's folder and falling back to the bundled text asset with the same name. Init must run
 * before loading so the store knows that folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace ObjectPersistence
{
	public class LocalizationDB : MonoBehaviour
	{
		[SerializeField]
		private TextAsset[] m_languages;

		private LocalizationStore localizationStore = new LocalizationStore();

		public static string CurrentLanguage
		{
			get
			{
				return Localization.instance.currentLanguage ?? Localization.instance.startingLanguage;
			}
		}

		public int Version
		{
			get
			{
				return localizationStore.Version;
			}
		}

		public string[] Languages
		{
			get
			{
				return m_languages.Select((TextAsset x) => x.name).ToArray();
			}
		}

		public void Init(bool overwrite)
		{
			localizationStore.Init();
			LoadLists(overwrite);
		}

		public void LoadLists(bool overwrite)
		{
			// The asset is matched to the language by its exact name.
			TextAsset textAsset = m_languages.FirstOrDefault((TextAsset x) => x.name == CurrentLanguage);
			// With overwrite set, the saved copy is deleted so the bundled asset is loaded
			// instead.
			if (overwrite && File.Exists(localizationStore.FilePath))
			{
				File.Delete(localizationStore.FilePath);
			}
			else if (File.Exists(localizationStore.FilePath))
			{
				localizationStore.LoadFromFile();
				return;
			}
			localizationStore.LoadFromTextAsset(textAsset);
		}

		public void FactoryReset()
		{
			LoadLists(true);
		}

		/// <summary>
		/// This runs a full Init, which reloads the strings as a side effect; any exception makes
		/// the result false.
		/// </summary>
		public bool IsValid()
		{
			bool result = true;
			try
			{
				Init(false);
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		public void SaveList()
		{
			// Passing the current version back keeps the saved $version entry unchanged.
			localizationStore.SaveToFile(Version);
		}

		public void UpdateLocalization(TextAsset textAsset, int version, bool saveToDisk)
		{
			localizationStore.UpdateLocalization(textAsset, version, saveToDisk);
		}
	}
}
