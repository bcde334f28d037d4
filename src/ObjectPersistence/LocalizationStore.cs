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
			byte[] array = Encryption.DecryptAndLoadBinaryFile(FilePath);
			string @string = GetString(array);
			string[] array2 = @string.Split('\n');
			m_localizationDict = new Dictionary<string, string>();
			string[] array3 = array2;
			foreach (string text in array3)
			{
				string[] array4 = text.Split(new char[] { '=' }, 2);
				if (array4.Length < 2)
				{
					continue;
				}
				m_localizationDict.Add(array4[0].Trim(), array4[1].Trim());
			}
			foreach (KeyValuePair<string, string> item in m_localizationDict)
			{
				Debug.LogError((object)(item.Key + " - " + item.Value));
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
			byte[] array = new byte[str.Length * 2];
			Buffer.BlockCopy(str.ToCharArray(), 0, array, 0, array.Length);
			return array;
		}

		private string GetString(byte[] bytes)
		{
			char[] array = new char[bytes.Length / 2];
			Buffer.BlockCopy(bytes, 0, array, 0, bytes.Length);
			return new string(array);
		}
	}
}
