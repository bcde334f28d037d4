/*
 * Fills the easy, medium and hard result rows and their next-objective rows from the active
 * objectives of the user's stadium. It then runs each row's update in turn and signals that the
 * panel is finished.
 */
using System.Collections;
using UnityEngine;

public class ObjectiveResultsPanel : ResultScreenPanel
{
	[SerializeField] private ObjectiveResultsRow m_easyRow;
	[SerializeField] private ObjectiveResultsRow m_mediumRow;
	[SerializeField] private ObjectiveResultsRow m_hardRow;
	[SerializeField] private ObjectiveResultsRow m_nextEasyRow;
	[SerializeField] private ObjectiveResultsRow m_nextMediumRow;
	[SerializeField] private ObjectiveResultsRow m_nextHardRow;

	public void ShowObjectives()
	{
		StartCoroutine(ObjectivesSequence());
	}

	// The stadium's objectives roll up from where the game found them; a met one pays and the next comes in.
	private IEnumerator ObjectivesSequence()
	{
		int stadium = DatabaseManager.ActiveUser.StadiumUsed;
		ObjectiveResultsRow[] rows = { m_easyRow, m_mediumRow, m_hardRow };
		ObjectiveResultsRow[] nextRows = { m_nextEasyRow, m_nextMediumRow, m_nextHardRow };
		// Index 0, 1 and 2 map to easy, medium and hard in both arrays.
		for (int difficulty = 0; difficulty < rows.Length; ++difficulty)
		{
			rows[difficulty].SetUp(ArcadeObjectivesManager.GetActiveObjective(difficulty, stadium));
			nextRows[difficulty].SetUp(ArcadeObjectivesManager.GetActiveObjective(difficulty, stadium));
		}

		foreach (ObjectiveResultsRow row in rows)
		{
			// Each row's update finishes before the next one starts, so FirePanelComplete runs
			// only after all three are done.
			yield return StartCoroutine(row.StartRowUpdate());
		}

		FirePanelComplete();
	}
}
