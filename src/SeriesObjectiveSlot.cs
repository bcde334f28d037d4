/*
 * Displays one series objective and raises click events that the objectives screen handles. The
 * display covers progress or completion state, rewards, category badge and whether the skip button
 * is enabled. ShowObjective is the single redraw path, and Refresh repeats it for the current
 * m_objective. CollectAnimation plays a reward pop and then hands off to ChangeObjectives.
 * ChangeObjectives slides and fades the slot out, swaps in the next objective while it is
 * invisible, and slides it back in.
 */
using System;
using DG.Tweening;
using ObjectPersistence;
using UnityEngine;

public class SeriesObjectiveSlot : MonoBehaviour 
{
	#region Public Events
	public event Action<SeriesObjectiveSlot> OnCollectClick;
	public event Action<SeriesObjectiveSlot> OnSkipClick;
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
	private UIButton skipButton;
	[SerializeField]
	private UILabel mlbuckRewardLabel;
	[SerializeField]
	private UILabel coinRewardLabel;
	[SerializeField]
	private UILabel xpRewardLabel;
	[SerializeField]
	private GameObject coinIcon, buckIcon, xpIcon;
	[SerializeField]
	private ObjectiveBadge badge;
	
	/// <summary>
	/// Read by the objectives screen to know which objective this slot shows; in this class only
	/// ShowObjective assigns it.
	/// </summary>
	public UserObjectiveProgress m_objective;
	#endregion

	#region Public Functions
	
	public void ShowObjective(UserObjectiveProgress objective)
	{
		m_objective = objective;
		// Re-enabled on every redraw because CollectAnimation disables it while collecting.
		collectButton.GetComponent<UIButton>().isEnabled = true;
		if(!m_objective.complete)
		{
			progressBar.value = m_objective.PercentComplete();
			string progressText = string.Format("{0}/{1}", m_objective.progress, m_objective.objective.goal);
			
			//If the progress text is too long, replace it with percent
			if(progressText.Length > 11)
			{
				progressText = string.Format("{0}%", Mathf.Round(m_objective.PercentComplete() * 100));
			}
			
			progressLabel.text = progressText;
			NGUITools.SetActive(progressBarBlock, true);
			NGUITools.SetActive(skipButton.gameObject, true);
			NGUITools.SetActive(collectButton.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(progressBarBlock, false);
			NGUITools.SetActive(skipButton.gameObject, false);
			// A completed objective shows the collect button only until it has been collected.
			NGUITools.SetActive(collectButton.gameObject, !m_objective.collected);
		}
		
		//Show which reward value is not zero
		if(m_objective.objective.MlbuckReward > 0)
		{
			NGUITools.SetActive(coinRewardLabel.gameObject, false);
			NGUITools.SetActive(mlbuckRewardLabel.gameObject, true);
			mlbuckRewardLabel.text = m_objective.objective.MlbuckReward.ToString();
		}
		else if(m_objective.objective.CoinReward > 0)
		{
			NGUITools.SetActive(coinRewardLabel.gameObject, true);
			NGUITools.SetActive(mlbuckRewardLabel.gameObject, false);
			coinRewardLabel.text = m_objective.objective.CoinReward.ToString();
		}
		else
		{
			NGUITools.SetActive(coinRewardLabel.gameObject, false);
			NGUITools.SetActive(mlbuckRewardLabel.gameObject, false);
		}
		
		titleLabel.text = m_objective.objective.title;
		descriptionLabel.text = m_objective.objective.description;
		xpRewardLabel.text = m_objective.objective.value.ToString();
		badge.SetBadgeIcon(m_objective.objective.category);
		// Reads the manager's shared skip state, which is why the screen refreshes the slots when
		// that state changes.
		skipButton.isEnabled = ObjectivesManager.Instance.SkipAvailable();
	}

	public void Refresh()
	{
		ShowObjective(m_objective);
	}
	
	public void CollectClick()
	{
		if(OnCollectClick != null)
			OnCollectClick(this);
	}
	
	public void SkipClick()
	{
		if(OnSkipClick != null)
			OnSkipClick(this);
	}
	#endregion

	/// <summary>
	/// If the coin or buck icon is active, it scales in from a larger size over 0.5 s, followed by
	/// a 0.25 s pause. The XP icon then jumps to 1.5 in 0.05 s and the callback fires at that peak.
	/// The icon settles over 0.2 s, a 0.25 s pause follows, and only then is the next objective
	/// swapped in.
	/// </summary>
	public void CollectAnimation(UserObjectiveProgress nextObjective, Action callback)
	{
		collectButton.GetComponent<UIButton>().isEnabled = false;
		Sequence collectSequence = DOTween.Sequence();
		if(coinIcon.activeSelf)
		{
			collectSequence.Append(coinIcon.transform.DOScale(Vector3.one * 1.1f, 0.5f).From(true).SetEase(Ease.OutBack));
			collectSequence.AppendInterval(0.25f);
		}
		else if(buckIcon.activeSelf)
		{
			collectSequence.Append(buckIcon.transform.DOScale(Vector3.one * 1.1f, 0.5f).From(true).SetEase(Ease.OutBack));
			collectSequence.AppendInterval(0.25f);
		}
		collectSequence.Append(xpIcon.transform.DOScale(Vector3.one * 1.5f, 0.05f));
		collectSequence.AppendCallback(() => {
			if(callback != null)
				callback();
		});
		collectSequence.Append(
			xpIcon.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutSine)
		);
		collectSequence.AppendInterval(0.25f);
		collectSequence.OnComplete(() => {
			ChangeObjectives(nextObjective);
		});
		collectSequence.Play();
	}

	/// <summary>
	/// The alpha fades to 0 over 0–0.5 s while the slot moves 100 left. At 0.5 s the new objective
	/// is shown while invisible, and the slot jumps 200 right by 0.6 s. It fades in over 0.6–1.1 s
	/// while moving to local x 0 over 0.45 s, and OnComplete restores the position captured at the
	/// start.
	/// </summary>
	public void ChangeObjectives(UserObjectiveProgress nextObjective)
	{
		Sequence objectiveChangeSequence = DOTween.Sequence();
		Vector3 startingPosition = transform.localPosition;

		//Out sequence
		objectiveChangeSequence.Append(
			DOTween.To(() => GetComponent<UIWidget>().alpha, alpha => GetComponent<UIWidget>().alpha = alpha, 0, 0.5f)
		);

		objectiveChangeSequence.Insert(0,
			transform.DOLocalMoveX(-100, 0.45f).SetRelative()
		);

		//Callback between sequences
		objectiveChangeSequence.AppendCallback(() => {
			ShowObjective(nextObjective);
		});

		//In seqence
		objectiveChangeSequence.Append(
			transform.DOLocalMoveX(200, 0.1f).SetRelative()
		);

		objectiveChangeSequence.Append(
			DOTween.To(() => GetComponent<UIWidget>().alpha, alpha => GetComponent<UIWidget>().alpha = alpha, 1, 0.5f)
		);
		
		objectiveChangeSequence.Insert(0.6f,
			transform.DOLocalMoveX(0, 0.45f)
		);

		objectiveChangeSequence.OnComplete(() => {
			transform.localPosition = startingPosition;
		});

		objectiveChangeSequence.Play();
	}
}
