/*
 * Converts between BannedWordsData and XML documents whose root element is BannedWords. It reads
 * from a Unity text asset, a raw string or an encrypted file, and writes to an encrypted file.
 * Every load path ends in LoadFromDocument, and SaveToFile builds the same root, so saved files
 * load back through LoadFromFile.
 */
using UnityEngine;
using System.Xml.Linq;


namespace ObjectPersistence
{
    public static class BannedWordsStore
    {
        
        static XDocument getTemplateDocument()
        {
            return new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"), 
                new XElement("BannedWords")
            );
        }
        
        private static BannedWordsData LoadFromDocument(XDocument document)
        {
            BannedWordsData result;
            // Element returns null when the root is not named BannedWords, and the BannedWordsData
            // constructor then throws.
            var element = document.Element ("BannedWords");
            result = new BannedWordsData (element);
            return result;
        }
        
        public static BannedWordsData LoadFromTextAsset(TextAsset asset)
        {
            var document = XDocument.Parse(asset.text);
			return LoadFromDocument(document);
        }
        
        public static ObjectPersistence.BannedWordsData UpdateFromXml(BannedWordsData data, int version, string text)
        {
        	Debug.Log("BannedWordsData, UpdateFromXml called, version: " + version + ", text: " + text);
            	
            var document = XDocument.Parse(text);
            var element = document.Element ("BannedWords");

            // The passed-in data is not merged; the result is a fresh list built from text alone.
            data = ObjectPersistence.BannedWordsStore.LoadFromDocument(document);
            
            return data;
        }
        
        public static BannedWordsData LoadFromFile(string pathToFile)
        {
            var document = Encryption.DecryptAndLoadXDocument(pathToFile);
            
            return LoadFromDocument(document);
        }
        
        public static void SaveToFile(string pathToFile, BannedWordsData data)
        {
			// Starts from an empty BannedWords root so the saved document has the shape
			// LoadFromDocument expects.
			var document = getTemplateDocument();
			
			// Serialize Data
            data.Serialize(document.Element("BannedWords"));
                
            Encryption.EncryptAndSaveXDocument(document, pathToFile);
        }
    }
}
