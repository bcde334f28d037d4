/*
 * Saves and restores achievement progress as an encrypted XML document. SaveToFile wraps the
 * serialized data in a template root and passes it to Encryption. LoadFromFile decrypts the file,
 * retrying once in Fixed encryption mode, then copies the values into an existing AchievementsData
 * rather than building a new one.
 */
using System;
using System.Xml.Linq;
using System.Linq;

namespace ObjectPersistence
{
	public static class AchievementsStore
	{
		/// <summary>
		/// Booleans are written as "1" or "0", and UniqueConsumablesUsed as one comma-joined
		/// string: [3, 7] becomes "3,7", and an empty list becomes an empty element that
		/// LoadFromDocument skips.
		/// </summary>
		private static XElement XmlSerializeAchievements(AchievementsData achievementsData)
		{
			var achievements = new XElement("AchievementsSaveData", new XElement("MultiplayerWinStreak", achievementsData.MultiplayerWinStreak),
				new XElement("LastDatePlayed", achievementsData.LastDatePlayed.ToBinary()), 
				new XElement("ConsecutiveDaysPlayed", achievementsData.ConsecutiveDaysPlayed), 
				new XElement("UniqueConsumablesUsed", String.Join(",", Array.ConvertAll<int, string>(achievementsData.UniqueConsumablesUsed.ToArray(), x => x.ToString()))));
			// One Achievement element per dictionary value, identified by an id attribute, follows
			// the four scalar elements.
			achievements.Add(achievementsData.AchievementsDataGroup.Values.Select(ach => new XElement("Achievement",
								new XAttribute("id", ach.ID),
								new XElement("Unlocked", ach.Unlocked ? "1" : "0"),
								new XElement("Collected", ach.Collected ? "1" : "0"),
								new XElement("CurrentStep", ach.CurrentStep),
								new XElement("NewFeedback", ach.NewFeedback ? "1" : "0"))));

			return achievements;
		}


		/// <summary>
		/// The root element name must match the one that SaveToFile and LoadFromDocument look up.
		/// </summary>
		private static XDocument getTemplateDocument()
		{
			var template = new XDocument(
				new XDeclaration("1.0", "utf-8", "yes"),
				new XComment("Achievements storage"),
				new XElement("CYVERA"));
			return template;
		}

		/// <summary>
		/// Elements whose id is not already a key in the dictionary are ignored; Unlocked,
		/// CurrentStep and NewFeedback are read without null checks.
		/// </summary>
		private static void PopulateAchievementFromElement(XElement ach, AchievementsData achData)
		{
			AchievementDataGroup achOutput;
			var id = ach.Attribute("id").Value;
			if (achData.AchievementsDataGroup.TryGetValue(id, out achOutput))
			{
				achOutput.Unlocked = ach.Element("Unlocked").Value == "1";
				achOutput.CurrentStep = Convert.ToInt32(ach.Element("CurrentStep").Value);
				achOutput.NewFeedback = ach.Element("NewFeedback").Value  == "1";
				// When the Collected element is absent, it takes the Unlocked value.
				if (ach.Element("Collected") == null)
				{
					achOutput.Collected = achOutput.Unlocked;
				}
				else
				{
					achOutput.Collected = ach.Element("Collected").Value  == "1";
				}
			}
		}
			
		private static void LoadFromDocument(XDocument document, AchievementsData achData)
		{
			// First() throws if the root holds no AchievementsSaveData element.
			var achievementsNode = document.Element("CYVERA").Elements("AchievementsSaveData").First();
			var allAchievements = achievementsNode.Elements("Achievement").ToList();
			foreach (var ach in allAchievements)
			{
				PopulateAchievementFromElement(ach, achData);
			}
			achData.MultiplayerWinStreak = Convert.ToInt32(achievementsNode.Element("MultiplayerWinStreak").Value);
			// Paired with ToBinary on save, so the DateTime round-trips along with its Kind.
			achData.LastDatePlayed = DateTime.FromBinary(Convert.ToInt64(achievementsNode.Element("LastDatePlayed").Value));
			achData.ConsecutiveDaysPlayed = Convert.ToInt32(achievementsNode.Element("ConsecutiveDaysPlayed").Value);
			// An empty value keeps the current list instead of parsing "" as an int.
			if (!String.IsNullOrEmpty(achievementsNode.Element("UniqueConsumablesUsed").Value))
			{
				achData.UniqueConsumablesUsed = achievementsNode.Element("UniqueConsumablesUsed").Value.Split(',').Select(int.Parse).ToList();
			}
		}


		public static void LoadFromFile(string pathToFile, AchievementsData achData)
		{
			var xDoc = Encryption.DecryptAndLoadXDocument(pathToFile);
			// Changes the Encryption mode before retrying; if the second load also returns null,
			// achData is left unchanged.
			if (xDoc == null)
			{
				Encryption.SetEncryptionMode(Encryption.eEncryptionMode.Fixed);

				xDoc = Encryption.DecryptAndLoadXDocument(pathToFile);
				if (xDoc == null)
				{
					return;
				}
			}

			LoadFromDocument(xDoc, achData);
		}


		public static void SaveToFile(string pathToFile, AchievementsData achData)
		{
			var xDoc = getTemplateDocument();
			xDoc.Element("CYVERA").Add(XmlSerializeAchievements(achData));

			Encryption.EncryptAndSaveXDocument(xDoc, pathToFile);
		}
	}
}
