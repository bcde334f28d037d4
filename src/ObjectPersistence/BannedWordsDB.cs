/*
 * Loads a list of banned words from XML and uses it to replace matching input with a generic name
 * plus a number. BannedWordsData parses and writes Word elements and does the matching in
 * ScrubWord, and BannedWord holds one value attribute. The BannedWordsDB component sets its save
 * path in Awake. Init or LoadLists then fills wordData from the encrypted save file, falling back
 * to the embedded XML asset. UpdateFromXml swaps in a new list and can save it through
 * BannedWordsStore.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace ObjectPersistence
{
    public class BannedWordsData
    {
        public List<BannedWord> BannedWords;
        
        public BannedWordsData(XElement rootNode) 
        {
            // Each child Word element becomes one BannedWord; elements with other names are
            // ignored, and a root with no Word children gives an empty list.
            BannedWords = rootNode.Elements("Word").Select((element) => { return new BannedWord(element); }).ToList();
		}
		
		public void Serialize( XElement rootNode )
		{
			// Appends one Word element per entry to the given root, the reverse of the
			// constructor's parsing.
			rootNode.Add(BannedWords.Select((word) => 
			{
				return word.Serialize();
			}));
		}
		
		private string GenericPlayerPrefix { get { return "player_"; } }
		
		/// <summary>
		/// Returns the input unchanged unless a normalized banned word appears anywhere inside the
		/// normalized input as a substring. On the first match it returns the prefix plus a number
		/// computed from the original, unnormalized input.
		/// </summary>
		public string ScrubWord(string inputWord)
		{
			string scrubbedWord = inputWord;
			
			for (int i = 0; i < BannedWords.Count; i++)
			{
				string checkVariations = StripWordVariations(inputWord);
				string bannedWord = BannedWords[i].Value;
				
				string comparison = checkVariations;
				string bannedWordLowercase = StripWordVariations(bannedWord);
				
				if ( comparison.Contains(bannedWordLowercase) )
				{
					scrubbedWord = GenericPlayerPrefix;
				
					//Hash the word, to add some uniqueness
					try
					{
						int hashValue = 0;
						// Sums the character codes of the original input, so the suffix depends on
						// which letters appear but not their order: "ab" gives 97+98=195 and
						// yields player_195, and so does "ba".
						char[] chars = inputWord.ToCharArray();
						foreach( char c in chars) 
						{
							// Convert.ToByte throws OverflowException for a character above 255,
							// which sends control to the catch below.
							byte curCharByte = System.Convert.ToByte(c);
							int curCharInt = System.Convert.ToInt32(curCharByte);
							hashValue += curCharInt;
						}
						
						scrubbedWord += hashValue.ToString();
					}
					catch( Exception )
					{
						// Fallback suffix: Unity's integer Random.Range excludes its upper bound,
						// so this is a number from 10000 to 99998.
						scrubbedWord += UnityEngine.Random.Range(10000, 99999);
					}
					
					// Only the first matching banned word counts; the remaining entries are not
					// checked.
					break;
				}
			}
			
			return scrubbedWord;
		}
		
		private static string StripWordVariations( string input )
		{
			// Lowercases, then maps look-alike characters so variant spellings compare equal:
			// "B@d1" becomes "b@d1", then "b@di", then "badi". Both 'l' and '1' map to 'i'.
			return input.ToLower().Replace("1", "i").Replace("l", "i").Replace("5", "s").Replace("2", "z").Replace("@", "a").Replace("$", "s");
		}
    }
    
    public class BannedWord
    {
    	public string Value { get; set; }
    	
    	public BannedWord(XElement element)
    	{
			// Throws if the element has no value attribute, because Attribute then returns null.
			Value = element.Attribute("value").Value;
    	}
    	
    	public XElement Serialize()
    	{
			XElement element = new XElement("Word", 
    							new XAttribute("value", Value));
			
			return element;
    	}
    }

    ///
    /// Creates a singleton instance which handles the loading and saving of the BannedWords.XML file for the game.
    ///
    public class BannedWordsDB : MonoBehaviour
    {
        [SerializeField]
        private TextAsset m_bannedWordsXml;

        /// <summary>
        /// Null until LoadLists runs; replaced whole on every load or update.
        /// </summary>
        public BannedWordsData wordData;
        private string m_saveFileLocation;

        /// <summary>
        /// The path must be set here before Init or LoadLists runs, because both read it.
        /// </summary>
        private void Awake()
        {
            m_saveFileLocation = ContentManagementSystem.CMS.GetDataPath("BannedWords.xml");
        }
        
        public void Init()
        {
            LoadLists();
        }
        
        public void LoadLists()
        {
            if (File.Exists(m_saveFileLocation))
            {
                // Attempt to load and decrypt file
                try
                {
                    LoadFromFile();
                }
                // If failed, re-load from embedded txt 
                catch
                {
                    // Catches any exception from decrypting or parsing the saved copy and uses the
                    // embedded asset instead; the saved file itself is left as it is.
                    LoadFromText();
                }
            }
            else
            {
                LoadFromText();
            }
        }
        
        private void Save()
        {
            BannedWordsStore.SaveToFile(m_saveFileLocation, wordData);
        }
        
        private void LoadFromFile()
        {            
            wordData = BannedWordsStore.LoadFromFile(m_saveFileLocation);
        }
        
        private void LoadFromText()
        {
            wordData = BannedWordsStore.LoadFromTextAsset(m_bannedWordsXml);
        }
        
        /// <summary>
        /// Replaces wordData with the list parsed from text; version is only logged. Only when
        /// saveToDisk is true is the new list encrypted to the save path, where LoadLists will
        /// prefer it on the next load.
        /// </summary>
        public void UpdateFromXml(string text, int version, bool saveToDisk)
        {
            Debug.Log("BannedWordsDB, UpdateFromXml called, version: " + version + ", text: " + text + ", saveToDisk: " + saveToDisk);
            
            wordData = BannedWordsStore.UpdateFromXml(wordData, version, text);
            
            if (saveToDisk)
            {
                Save();   
            }
        }
    }
}
