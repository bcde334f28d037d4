/*
 * Tracks arcade objectives for each stadium and difficulty. The definitions come from the
 * ArcadeObjectives XML resource, grouped by their difficulty attribute. Each stadium and
 * difficulty has a slot that holds which definition is active, which of its requirement values
 * applies and the progress toward it. Build turns a slot into an ObjectiveDataGroup. Advance moves
 * the slot to the definition's next value, or to the next definition after its last value. Slots
 * persist in PlayerPrefs as ';'-separated "stadium:difficulty:objective:value:step" entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using ObjectPersistence;

public class ArcadeObjectivesManager
{
	public enum BallHitObject { NONE }

	public enum Difficulty { e_Easy, e_Medium, e_Hard }

	private const string PROGRESS_KEY = "ArcadeObjectivesProgress";

	private class Slot
	{
		/// <summary>
		/// objective indexes the difficulty's definitions modulo their count, and value indexes the
		/// definition's requirement list. prematchStep is the step at the start of a game and is
		/// not written to PlayerPrefs.
		/// </summary>
		public int objective, value;
		public float step, prematchStep;
	}

	private static ArcadeObjectivesManager instance;

	private readonly List<XElement> m_definitions;
	private readonly Dictionary<string, Slot> m_slots = new Dictionary<string, Slot>();

	public static ArcadeObjectivesManager Instance { get { return instance ?? (instance = new ArcadeObjectivesManager()); } }

	public bool UsedConsumables { get; set; }

	private ArcadeObjectivesManager()
	{
		m_definitions = XDocument.Parse(Resources.Load<TextAsset>("ArcadeObjectives").text).Root.Elements("Objective").ToList();
		foreach (string entry in PlayerPrefs.GetString(PROGRESS_KEY, string.Empty).Split(';').Where(e => e.Length > 0))
		{
			string[] parts = entry.Split(':');
			// The key is rebuilt from the first two fields. The step is parsed with the invariant
			// culture to match how SaveObjectivesProgress writes it.
			m_slots[parts[0] + ":" + parts[1]] = new Slot { objective = int.Parse(parts[2]), value = int.Parse(parts[3]), step = float.Parse(parts[4], System.Globalization.CultureInfo.InvariantCulture) };
		}
	}

	private List<XElement> Definitions(int difficulty)
	{
		return m_definitions.Where(d => (int)d.Attribute("difficulty") == difficulty).ToList();
	}

	private Slot SlotFor(int difficulty, int stadium)
	{
		Slot slot;
		// A missing slot is created at zero and kept, so merely asking for it adds it to what is
		// saved.
		if (!m_slots.TryGetValue(stadium + ":" + difficulty, out slot))
		{
			slot = m_slots[stadium + ":" + difficulty] = new Slot();
		}
		return slot;
	}

	private ObjectiveDataGroup Build(int difficulty, int stadium, int objective, int value, float step)
	{
		List<XElement> definitions = Definitions(difficulty);
		if (definitions.Count == 0)
		{
			return null;
		}
		// The index wraps: objective 5 with 3 definitions uses the one at index 2.
		XElement d = definitions[objective % definitions.Count];
		List<string> values = ((string)d.Attribute("values")).Split(',').ToList();
		// The value is clamped to the last entry: with values "5,10,20", value 4 uses 20.
		int requirement = int.Parse(values[Mathf.Min(value, values.Count - 1)]);
		// The reward grows with the value: a reward attribute of 100 at value 2 pays 300.
		return new ObjectiveDataGroup
		{
			ID = (string)d.Attribute("id"),
			Title = (string)d.Attribute("title"),
			DisplayDescription = string.Format((string)d.Attribute("description"), requirement),
			SpriteName = (string)d.Attribute("sprite"),
			Stadium = stadium,
			Difficulty = difficulty,
			Sequence = value,
			RequirementValues = values,
			CurrentRequirementValue = requirement,
			CurrentStep = step,
			Reward = (int)d.Attribute("reward") * (value + 1),
			RewardType = (Currency.Type)System.Enum.Parse(typeof(Currency.Type), (string)d.Attribute("rewardType")),
			SkipCost = (int)d.Attribute("skipCost"),
			SkipCostType = (Currency.Type)System.Enum.Parse(typeof(Currency.Type), (string)d.Attribute("skipCostType")),
			ResetAfterGame = (int)d.Attribute("resetAfterGame"),
		};
	}

	public static ObjectiveDataGroup GetActiveObjective(int difficulty, int stadium)
	{
		Slot slot = Instance.SlotFor(difficulty, stadium);
		return Instance.Build(difficulty, stadium, slot.objective, slot.value, slot.step);
	}

	public static ObjectiveDataGroup GetActiveObjective(Difficulty difficulty, int stadium)
	{
		// Maps the enum to the int the slots are keyed by.
		return GetActiveObjective((int)difficulty, stadium);
	}

	// The objective that takes a met one's place: ProcessCompletedObjective has already moved the slot on to it.
	public static ObjectiveDataGroup GetNextObjective(int difficulty, int stadium)
	{
		return GetActiveObjective(difficulty, stadium);
	}

	// The objective is passed over (its skip is paid for by the caller): the next one takes its place.
	public static ObjectiveDataGroup SkipObjective(string id, int difficulty, int stadium)
	{
		Instance.Advance(difficulty, stadium);
		Instance.SaveObjectivesProgress();
		return GetActiveObjective(difficulty, stadium);
	}

	private void Advance(int difficulty, int stadium)
	{
		Slot slot = SlotFor(difficulty, stadium);
		// With 3 values and value 2, 2 + 1 >= 3, so the next definition starts at value 0.
		// Otherwise the same definition moves to its next value. Both steps restart at 0.
		bool lastValue = slot.value + 1 >= GetActiveObjective(difficulty, stadium).RequirementValues.Count;
		slot.objective = lastValue ? (slot.objective + 1) % Definitions(difficulty).Count : slot.objective;
		slot.value = lastValue ? 0 : slot.value + 1;
		slot.step = slot.prematchStep = 0f;
	}

	public static string ParseSpriteName(string spriteName)
	{
		return "Objective_" + spriteName;
	}

	public float GetPrematchObjectiveStep(int difficulty, int stadium)
	{
		// This is the step recorded by StartGame for comparison after the game.
		return SlotFor(difficulty, stadium).prematchStep;
	}

	// A met objective pays its reward and gives way to the next.
	public void ProcessCompletedObjective(ObjectiveDataGroup objective)
	{
		// Any reward type other than Coins is added to SeltaLor.
		if (objective.RewardType == Currency.Type.Coins)
		{
			DatabaseManager.ActiveUser.Coins += objective.Reward;
		}
		else
		{
			DatabaseManager.ActiveUser.SeltaLor += objective.Reward;
		}
		Advance(objective.Difficulty, objective.Stadium);
		DatabaseManager.UserDb.SaveList();
	}

	public void SaveObjectivesProgress()
	{
		// A slot for stadium 3, difficulty 1, objective 0, value 2 and step 12.5 is written as
		// "3:1:0:2:12.5".
		PlayerPrefs.SetString(PROGRESS_KEY, string.Join(";", m_slots.Select(s => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", s.Key, s.Value.objective, s.Value.value, s.Value.step))));
		PlayerPrefs.Save();
	}

	public void UpdateNumberOfStadiums(List<int> stadiumIds)
	{
		foreach (int stadium in stadiumIds)
		{
			// This creates a slot for each of the three difficulties at every listed stadium.
			for (int difficulty = 0; difficulty <= (int)Difficulty.e_Hard; ++difficulty)
			{
				SlotFor(difficulty, stadium);
			}
		}
	}

	public void EvaluateConsumableUsed(int consumableId, int stadiumId)
	{
		// Only the flag is recorded; the id and stadium play no part.
		UsedConsumables = true;
	}

	// An arcade game starts at a stadium: what its objectives stood at before the game; single-game ones start over.
	public void StartGame(int stadium)
	{
		for (int difficulty = 0; difficulty <= (int)Difficulty.e_Hard; ++difficulty)
		{
			Slot slot = SlotFor(difficulty, stadium);
			// A definition with resetAfterGame 1 starts each game from zero. The others carry
			// their step over.
			if (GetActiveObjective(difficulty, stadium).ResetAfterGame == 1)
			{
				slot.step = 0f;
			}
			slot.prematchStep = slot.step;
		}
	}

	// A home run counts toward the objectives whose kind it meets: home runs, their distance, a long one, a streak, points.
	public void HomeRunHit(HomeRunData homeRun, int streak, int points, int stadium)
	{
		for (int difficulty = 0; difficulty <= (int)Difficulty.e_Hard; ++difficulty)
		{
			Slot slot = SlotFor(difficulty, stadium);
			ObjectiveDataGroup objective = GetActiveObjective(difficulty, stadium);
			// The definition's sprite attribute chooses how a home run counts. Any other sprite
			// leaves the step as it was, apart from the clamp below.
			switch (objective.SpriteName)
			{
				case "HomeRuns": slot.step += 1f; break;
				case "Distance": slot.step += homeRun.Distance; break;
				// A long enough hit sets the step straight to the requirement: with a requirement
				// of 450, a 460 hit gives 450. Shorter hits change nothing.
				case "LongHomeRun": slot.step = homeRun.Distance >= objective.CurrentRequirementValue ? objective.CurrentRequirementValue : slot.step; break;
				case "Streak": slot.step = Mathf.Max(slot.step, streak); break;
				case "Points": slot.step = Mathf.Max(slot.step, points); break;
			}
			// The step never passes the requirement: a Distance objective of 1000 at 900 plus a
			// 150 hit stands at 1000.
			slot.step = Mathf.Min(slot.step, objective.CurrentRequirementValue);
		}
	}
}
