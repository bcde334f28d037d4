/*
 * Fills the achievements menu from the AchievementsDB found in the scene: a count of new ones and
 * one label row per achievement. Both methods do nothing when no database is present.
 */
using ObjectPersistence;
using UnityEngine;

public class Achievements : MonoBehaviour
{
	[SerializeField]
	private UIGrid m_grid;

	[SerializeField]
	private UILabel m_newCountLabel;

	public bool HasCheckedProgress { get; set; }

	/// <summary>
	/// This is looked up again on every access; nothing is cached.
	/// </summary>
	private AchievementsDB DB
	{
		get { return FindObjectOfType<AchievementsDB>(); }
	}

	public void UpdateAchievementsMenu()
	{
		if (DB == null)
		{
			return;
		}

		// Once progress has been viewed, the new flags are cleared once before the badge count is
		// read.
		if (HasCheckedProgress)
		{
			DB.ResetNewFeedback();
			HasCheckedProgress = false;
		}

		int newCount = DB.GetNewFeedbackCount();
		m_newCountLabel.text = newCount > 0 ? newCount.ToString() : string.Empty;
	}

	public void RefreshAchievementData(bool onlyNew)
	{
		if (DB == null)
		{
			return;
		}

		foreach (Transform row in m_grid.transform)
		{
			NGUITools.Destroy(row.gameObject);
		}

		foreach (AchievementDataGroup achievement in DB.GetAllAchievements())
		{
			if (onlyNew && !achievement.NewFeedback)
			{
				continue;
			}

			UILabel row = new GameObject(achievement.ID).AddComponent<UILabel>();
			row.transform.SetParent(m_grid.transform, false);
			// An incremental achievement shows its progress, for example "3/10". Others show
			// LOCKED until they are unlocked.
			string progress = achievement.Unlocked ? "UNLOCKED" : achievement.Incremental ? string.Format("{0}/{1}", achievement.CurrentStep, achievement.Steps) : "LOCKED";
			row.text = string.Format("{0}: {1} ({2})", achievement.Title, achievement.Description, progress);
		}

		m_grid.Reposition();
	}

	public void BringToTop()
	{
		NGUITools.BringForward(gameObject);
	}
}
