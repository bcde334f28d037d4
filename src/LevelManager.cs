/*
 * Derives the player level from a total distance kept in PlayerPrefs. The level table comes from
 * tunable data, flattened and sorted by Level, and is rebuilt on each access.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ObjectPersistence;

public class LevelManager
{
	private const string DISTANCE_KEY = "PlayerLevelDistance";

	private static LevelManager instance;

	public static LevelManager Instance { get { return instance ?? (instance = new LevelManager()); } }

	public int Distance { get { return PlayerPrefs.GetInt(DISTANCE_KEY, 0); } }

	public int CurrentLevel { get { return LevelFor(Distance); } }

	private static List<TunableLevel> Levels
	{
		get { return DatabaseManager.TunableDB.TunableData.Levels.LevelDictionary.Values.SelectMany(l => l).OrderBy(l => l.Level).ToList(); }
	}

	private static int LevelFor(int distance)
	{
		// Takes the last level whose LowBound the distance reaches. For example, with lows 0, 100
		// and 250, a distance of 120 gives the second level. Below every bound it gives 1.
		TunableLevel level = Levels.LastOrDefault(l => distance >= l.LowBound);
		return level != null ? level.Level : 1;
	}

	public int GetMaxLevel()
	{
		List<TunableLevel> levels = Levels;
		return levels.Count > 0 ? levels[levels.Count - 1].Level : 1;
	}

	public float GetLevelProgress()
	{
		TunableLevel level = Levels.Find(l => l.Level == CurrentLevel);
		// A missing level or an empty range counts as full progress.
		if (level == null || level.HighBound <= level.LowBound)
		{
			return 1f;
		}
		// Example: LowBound 100, HighBound 249 and distance 175 give 75 / 150 = 0.5. Distance
		// above HighBound is capped, so the result stays between 0 and 1.
		return Mathf.Clamp01((Mathf.Min(Distance, level.HighBound) - level.LowBound) / (float)(level.HighBound + 1 - level.LowBound));
	}

	// The distance of a game joins the player's; each level it crosses earns a level-up reward.
	public void IncrementDistance(float distance, out int levelsGained, out int starGained)
	{
		int before = CurrentLevel;
		// Distance is rounded before it is added, and the prefs are saved at once.
		PlayerPrefs.SetInt(DISTANCE_KEY, Distance + Mathf.RoundToInt(distance));
		PlayerPrefs.Save();
		levelsGained = CurrentLevel - before;
		// Stars gained equal levels gained, one per level.
		starGained = levelsGained;
	}
}
