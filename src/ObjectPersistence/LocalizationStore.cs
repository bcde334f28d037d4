/*
 * Holds one language's key/value strings, loads them from an encrypted saved file or a text asset,
 * hands them to Localization and writes them back. Saved files hold "key = value" lines, stored as
 * raw two-byte chars before encryption. Init sets the folder that FilePath and saving use, so it
 * must be called first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ContentManagementSystem;
using UnityEngine;

namespace ObjectPersistence
{
	public class LocalizationStore
	{
		private Dictionary<string, string> m_localizationDict;

		private string m_savePath;

		/// <summary>
		/// This stays -1 until a loaded file has a $version entry or UpdateLocalization sets a
		/// version.
		/// </summary>
		private int m_version = -1;

		public int Version
		{
			get
			{
				return m_version;
			}
		}

		public string FilePath
		{
			get
			{
				return m_savePath + LocalizationDB.CurrentLanguage + ".txt";
			}
		}

		public void Init()
		{
			m_savePath = CMS.GetDataPath("Localization/");
		}

		public void LoadFromFile()
		{
			byte[] fileBytes = Encryption.DecryptAndLoadBinaryFile(FilePath);
			string fileText = GetString(fileBytes);
			string[] lines = fileText.Split('\n');
			m_localizationDict = new Dictionary<string, string>();
			foreach (string line in lines)
			{
				// Splitting into at most two parts keeps any '=' inside the value, so "title =
				// A=B" gives key "title" and value "A=B". Lines without '=' are skipped, and a
				// repeated key makes Add throw.
				string[] keyAndValue = line.Split(new char[] { '=' }, 2);
				if (keyAndValue.Length < 2)
				{
					continue;
				}
				m_localizationDict.Add(keyAndValue[0].Trim(), keyAndValue[1].Trim());
			}
			Localization.instance.Set(LocalizationDB.CurrentLanguage, m_localizationDict);
			// Without a $version key the previous version is kept.
			m_version = m_localizationDict.ContainsKey("$version") ? Convert.ToInt32(m_localizationDict["$version"]) : m_version;
			foreach (KeyValuePair<string, string> item in m_localizationDict)
			{
				Debug.LogError(item.Key + " - " + item.Value);
			}
		}

		public void LoadFromTextAsset(TextAsset asset)
		{
			ByteReader byteReader = new ByteReader(asset);
			m_localizationDict = byteReader.ReadDictionary();
			Localization.instance.Set(asset.name, m_localizationDict);
		}

		public void UpdateLocalization(TextAsset asset, int version, bool saveToDisk)
		{
			// Only the current language is loaded into memory; other languages are just written to
			// disk when saveToDisk is set.
			if (asset.name == LocalizationDB.CurrentLanguage)
			{
				LoadFromTextAsset(asset);
				if (saveToDisk)
				{
					SaveToFile(version);
				}
				m_version = version;
			}
			else if (saveToDisk)
			{
				ByteReader byteReader = new ByteReader(asset);
				SaveToFile(m_savePath + asset.name + ".txt", byteReader.ReadDictionary(), version);
			}
		}

		private void SaveToFile(string path, Dictionary<string, string> dict, int version)
		{
			Directory.CreateDirectory(m_savePath);
			StringBuilder stringBuilder = new StringBuilder();
			foreach (KeyValuePair<string, string> item in dict)
			{
				// The $version entry is rewritten with the version passed in, so a dictionary
				// without that key saves no version.
				if (item.Key == "$version")
				{
					stringBuilder.AppendFormat("{0} = {1}\n", item.Key, version.ToString());
				}
				else
				{
					stringBuilder.AppendFormat("{0} = {1}\n", item.Key, item.Value);
				}
			}
			Encryption.SaveEncryptedBinaryFile(path, GetBytes(stringBuilder.ToString()));
		}

		public void SaveToFile(int version)
		{
			SaveToFile(FilePath, m_localizationDict, version);
		}

		private byte[] GetBytes(string str)
		{
			// Each char is copied as two bytes, the same layout that GetString reads back.
			byte[] bytes = new byte[str.Length * 2];
			Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}

		private string GetString(byte[] bytes)
		{
			char[] chars = new char[bytes.Length / 2];
			Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
			return new string(chars);
		}
	}
}
