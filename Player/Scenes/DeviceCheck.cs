// DeviceCheck: the launch check of the device and the save - the device's render quality, DeviceCheck and the user,
// error, achievements and localization databases it checks, each with its data from Resources/.
using UnityEngine;

public static partial class Scenes
{
	private static void DeviceCheck()
	{
		DataObject("UserDB", "UserDB", "userXml", "UserDB");
		DataObject("ErrorDb", "ErrorDb", "errorXml", "Errors");
		DataObject("AchievementsDB", "ObjectPersistence.AchievementsDB", "achievementsXml", "Achievements");
		Component localization = AddObject("LocalizationDB", "ObjectPersistence.LocalizationDB");
		if (localization != null) Set(localization, "m_languages", new[] { DataText("English") });
		AddObject("SetRenderQuality", "SetRenderQuality");
		AddObject("DeviceCheck", "DeviceCheck");
	}
}
