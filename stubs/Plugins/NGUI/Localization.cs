// Stand-in for NGUI: Localization, the key -> text dictionary of the current language, fed by Set (the game's LocalizationStore hands over each language's dictionary);
// asked before any Set, it loads its starting language from the game's resources, as NGUI does.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInstance;

	public string startingLanguage = "English";

	Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	string mLanguage;

	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType<Localization>();
				if (mInstance == null)
				{
					GameObject go = new GameObject("_Localization");
					DontDestroyOnLoad(go);
					mInstance = go.AddComponent<Localization>();
				}
			}
			return mInstance;
		}
	}

	public string currentLanguage { get { return mLanguage; } }

	void Awake()
	{
		if (mInstance == null) { mInstance = this; DontDestroyOnLoad(gameObject); }
		else if (mInstance != this) Destroy(gameObject);
	}

	void OnDestroy() { if (mInstance == this) mInstance = null; }

	public void Set(string languageName, Dictionary<string, string> dictionary)
	{
		mLanguage = languageName;
		mDictionary = dictionary ?? new Dictionary<string, string>();
	}

	public string Get(string key)
	{
		TextAsset txt = mLanguage == null ? Resources.Load<TextAsset>(startingLanguage) : null;
		if (txt != null) Set(txt.name, new ByteReader(txt).ReadDictionary());
		string val;
		return key != null && mDictionary.TryGetValue(key, out val) ? val : key;
	}

	public static string Localize(string key) { return instance.Get(key); }
}
