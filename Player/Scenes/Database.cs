// The database the Master scene holds: DatabaseManager, and under it each database with its built-in data
// (Resources/). Not a scene: the Master builder calls it.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Builds the DatabaseManager object and hangs each database under it as a child, then hands
	/// the manager back. When AddObject gives no manager, the method returns null before any child
	/// is made, so no database exists at all.
	/// </summary>
	private static Component Database()
	{
		Component manager = AddObject("DatabaseManager", "DatabaseManager");
		if (manager == null) return null;
		Set(manager, "m_inAppPurchaseXml", DataText("InAppPurchases"));
		DataChild(manager, "UserDB", "userXml", "UserDB");
		DataChild(manager, "ErrorDb", "errorXml", "Errors");
		DataChild(manager, "ObjectPersistence.AchievementsDB", "achievementsXml", "Achievements");
		// DataChild hands back the PlayerDB component, so the same object also gets the team text:
		// players in playerXml, teams in teamXml.
		Set(DataChild(manager, "PlayerDB", "playerXml", "Players"), "teamXml", DataText("Teams"));
		DataChild(manager, "YearDB", "m_yearDataTextAsset", "Years");
		DataChild(manager, "ObjectPersistence.StadiumDB", "m_stadiumsTextAsset", "Stadiums");
		DataChild(manager, "ObjectPersistence.TunableDB", "m_tunableXml", "Tunable");
		DataChild(manager, "ObjectPersistence.BannedWordsDB", "m_bannedWordsXml", "BannedWords");
		DataChild(manager, "ObjectPersistence.EquipmentDb", "m_equipmentXml", "Equipment");
		DataChild(manager, "ObjectPersistence.ConsumableDb", "m_consumablesXml", "Consumables");
		DataChild(manager, "TermsAndConditionsDB", "termsXml", "TermsAndConditions");
		// With a null field, DataChild sets no text here; the localization database gets its
		// languages array instead, with English as its one entry.
		Component localization = DataChild(manager, "ObjectPersistence.LocalizationDB", null, null);
		Set(localization, "m_languages", new[] { DataText("English") });
		return manager;
	}

	/// <summary>
	/// The child is named after the class name's part past its last dot:
	/// "ObjectPersistence.StadiumDB" gives "StadiumDB", and "UserDB", with no dot, gives -1 + 1 = 0
	/// and so the whole name. The type is looked up in ScreenBase's assembly.
	/// </summary>
	private static Component DataChild(Component parent, string className, string field, string data)
	{
		Component db = Child(parent.gameObject, className.Substring(className.LastIndexOf('.') + 1)).AddComponent(typeof(ScreenBase).Assembly.GetType(className));
		if (field != null) Set(db, field, DataText(data));
		return db;
	}

	/// <summary>
	/// Like DataChild but as a root object from AddObject; the text is set only when a component
	/// came back, and null is returned otherwise.
	/// </summary>
	private static Component DataObject(string name, string className, string field, string data)
	{
		Component db = AddObject(name, className);
		if (db != null) Set(db, field, DataText(data));
		return db;
	}

	/// <summary>A database's built-in text, from Resources/.</summary>
	private static TextAsset DataText(string name)
	{
		// Resources.Load gives null when no text asset has that name.
		return Resources.Load<TextAsset>(name);
	}
}
