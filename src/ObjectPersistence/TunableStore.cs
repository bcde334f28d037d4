/*
 * Static helpers that turn tunable XML into TunableData and back. Every load path parses a
 * document and passes it to LoadFromDocument, which builds TunableData from the root Tunable
 * element and prints it. Saving builds a fresh document with a declaration and an empty Tunable
 * root, lets TunableData serialize into it, and writes it through Encryption. LoadFromFile is the
 * matching decrypt-and-load.
 */
using System.Xml.Linq;
using UnityEngine;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace ObjectPersistence
{
	public static class TunableStore
	{
		static XDocument getTemplateDocument()
		{
			return new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
				new XElement("Tunable")
				);
		}

		static TunableData LoadFromDocument(XDocument document)
		{

			TunableData data;

			XElement root = document.Element("Tunable");
	
			data = new TunableData(root);
			data.Print();
	
			return data;
		}

		public static TunableData LoadFromTextAsset(TextAsset asset)
		{
			XDocument document = XDocument.Parse(asset.text);
			return LoadFromDocument(document);
		}

		/// <summary>
		/// The incoming tunableData is not merged. A new object is built from the text alone and
		/// then stamped with the given version.
		/// </summary>
		public static TunableData UpdateFromXml(TunableData tunableData, int version, string text)
		{
			XDocument document = XDocument.Parse(text);
			XElement root = document.Element("Tunable");

			tunableData = LoadFromDocument(document);
			tunableData.Version = version;
			return tunableData;
		}

		public static TunableData LoadFromFile(string pathToFile)
		{
			XDocument document = Encryption.DecryptAndLoadXDocument(pathToFile);
			return LoadFromDocument(document);
		}
		
		public static void SaveToFile(string pathToFile, TunableData tunableData)
		{
			XDocument document = getTemplateDocument();
			tunableData.Serialize(document.Element("Tunable"));

			Encryption.EncryptAndSaveXDocument(document, pathToFile);
		}
	}
}
