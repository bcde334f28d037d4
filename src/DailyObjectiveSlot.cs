/*
 * One row in the objectives list. ShowObjective fills it from a UserObjectiveProgress and keeps
 * that in m_objective; the collect button raises OnCollectClick with it for a listener to handle,
 * and CollectAnimation plays a pop on the visible reward icon before redrawing from m_objective,
 * so a collected flag set in the meantime shows the checkmark.
 */
using System;
using DG.Tweening;
using ObjectPersistence;
using UnityEngine;

public class DailyObjectiveSlot : MonoBehaviour
{
	#region Public Events
	public event Action<UserObjectiveProgress> OnCollectClick;
	#endregion

	#region Private Data Members

	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel descriptionLabel;
	[SerializeField]
	private GameObject progressBarBlock;
	[SerializeField]
	private UIProgressBar progressBar;
	[SerializeField]
	private UILabel progressLabel;
	[SerializeField]
	private UIButton collectButton;
	[SerializeField]
	private GameObject checkmark;
	[SerializeField]
	private UILabel rewardLabel;
	[SerializeField]
	private GameObject coinIcon, buckIcon;
	[SerializeField]
	private ObjectiveBadge badge;

	public UserObjectiveProgress m_objective;
	#endregion

	#region Public Functions

	public void ShowObjective(UserObjectiveProgress objective)
	{
		m_objective = objective;
		collectButton.isEnabled = true;

		progressBar.value = m_objective.PercentComplete();
		progressLabel.text = string.Format("{0}/{1}", m_objective.progress, m_objective.objective.goal);
		NGUITools.SetActive(progressBarBlock, !m_objective.complete);
		// Three states: incomplete shows the bar, complete but uncollected shows the collect
		// button, and collected shows the checkmark.
		NGUITools.SetActive(collectButton.gameObject, m_objective.complete && !m_objective.collected);
		NGUITools.SetActive(checkmark, m_objective.collected);

		// A buck reward above zero wins; otherwise the coin icon and coin amount show, even when
		// that amount is zero too.
		bool buckReward = m_objective.objective.MlbuckReward > 0;
		NGUITools.SetActive(buckIcon, buckReward);
		NGUITools.SetActive(coinIcon, !buckReward);
		rewardLabel.text = (buckReward ? m_objective.objective.MlbuckReward : m_objective.objective.CoinReward).ToString();

		titleLabel.text = m_objective.objective.title;
		descriptionLabel.text = m_objective.objective.description;
		badge.SetBadgeIcon(m_objective.objective.category);
	}

	public void CollectClick()
	{
		if(OnCollectClick != null)
			OnCollectClick(m_objective);
	}
	#endregion

	public void CollectAnimation(Action callback)
	{
		collectButton.isEnabled = false;
		GameObject icon = buckIcon.activeSelf ? buckIcon : coinIcon;
		Sequence collectSequence = DOTween.Sequence();
		// From(true) makes the tween start from a value relative to the current scale and run back
		// to the current scale over 0.5 s with an OutBack ease.
		collectSequence.Append(icon.transform.DOScale(Vector3.one * 1.1f, 0.5f).From(true).SetEase(Ease.OutBack));
		collectSequence.AppendInterval(0.25f);
		collectSequence.OnComplete(() => {
			ShowObjective(m_objective);
			if(callback != null)
				callback();
		});
		collectSequence.Play();
	}
}
