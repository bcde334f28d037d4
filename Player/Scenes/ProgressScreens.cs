// The progression screens' insides, as their prefabs hold them: the objectives screen's series reward, daily and
// series objective slots and daily progress, and the results' objective notification, each with its own labels,
// bars, buttons, clocks and badges.
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	static partial void BuildProgressScreens(string scene)
	{
		if (scene != "FrontEndScreenGroup")
			return;
		BuildObjectives(GameObject.Find("Objectives").GetComponent<Objectives>());
		foreach (HudObjectiveNotification notification in Object.FindObjectsOfType<HudObjectiveNotification>())
			Parts(notification).gameObject.AddComponent<UIWidget>();
	}

	private static void BuildObjectives(Objectives screen)
	{
		SeriesRewardSlot reward = Child(screen.gameObject, "SeriesReward").AddComponent<SeriesRewardSlot>();
		Set(reward, "collectButton", Button(screen, "SeriesReward/Collect", "OnSeriesCollectClick", "COLLECT"));
		Set(screen, "seriesRewardSlot", Parts(ProgressBlock(reward)));

		DailyObjectiveProgress progress = Child(screen.gameObject, "DailyProgress").AddComponent<DailyObjectiveProgress>();
		Set(progress, "collectButton", Button(screen, "DailyProgress/Collect", "OnDailyObjectiveCollectAllClick", "COLLECT ALL"));
		Label(Set(progress, "completeBlock", Child(progress.gameObject, "Complete")), "Label", "DAILY REWARD COLLECTED");
		Set(screen, "dailyObjectivesProgress", Parts(progress));

		var daily = new DailyObjectiveSlot[3];
		var series = new SeriesObjectiveSlot[3];
		for (int i = 0; i < 3; i++)
		{
			daily[i] = Child(screen.gameObject, "Daily" + (i + 1)).AddComponent<DailyObjectiveSlot>();
			Set(daily[i], "collectButton", Button(daily[i], "Collect", "CollectClick", "COLLECT"));
			Label(Set(daily[i], "checkmark", Child(daily[i].gameObject, "Collected")), "Label", "COLLECTED");
			Parts(ProgressBlock(daily[i]));
			series[i] = Child(screen.gameObject, "Series" + (i + 1)).AddComponent<SeriesObjectiveSlot>();
			series[i].gameObject.AddComponent<UIWidget>();
			Set(series[i], "collectButton", Button(series[i], "Collect", "CollectClick", "COLLECT"));
			Set(series[i], "skipButton", Button(series[i], "Skip", "SkipClick", "SKIP"));
			Parts(ProgressBlock(series[i]));
		}
		Set(screen, "dailySlots", daily);
		Set(screen, "seriesSlots", series);
		Parts(screen);
	}

	// A slot's progress bar and its count, shown together while the objective is open.
	private static T ProgressBlock<T>(T slot) where T : Component
	{
		GameObject block = Set(slot, "progressBarBlock", Child(slot.gameObject, "Progress"));
		block.AddComponent<UIWidget>();
		Set(slot, "progressBar", Child(block, "Bar").AddComponent<UIProgressBar>());
		Set(slot, "progressLabel", Label(block, "Count", ""));
		return slot;
	}

	// Each script reference a prefab holds that the builder left unset, as a child of its own named after the field
	// (the game's scripts get theirs in turn); a badge's sprite comes with its atlas.
	private static T Parts<T>(T component, int depth = 0) where T : Component
	{
		if (depth > 4)
			return component;
		foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract || (Object)f.GetValue(component) != null
				|| (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
				continue;
			GameObject go = Child(component.gameObject, f.Name);
			if (f.FieldType == typeof(ObjectiveBadge))
				go.AddComponent<UISprite>().atlas = go.AddComponent<UIAtlas>();
			Component part = go.AddComponent(f.FieldType);
			f.SetValue(component, part);
			if (f.FieldType.Assembly == typeof(ScreenBase).Assembly)
				Parts(part, depth + 1);
		}
		return component;
	}
}
