/*
 * Draws the day's overall objective progress and rewards from ObjectivesManager. ShowProgress sets
 * everything at once; UpdateProgress tweens the bar to the new fraction and only then refreshes
 * the label and buttons; CollectAnimation pulses the XP icon with the collect button disabled, and
 * RefreshState turns the button back on before the callback runs.
 */
using System;
using DG.Tweening;
using ObjectPersistence;
using UnityEngine;

public class DailyObjectiveProgress : MonoBehaviour
{
	#region Private Data Members

	[SerializeField]
	private UIProgressBar progressBar;
	[SerializeField]
	private UILabel progressLabel;
	[SerializeField]
	private UIButton collectButton;
	[SerializeField]
	private GameObject completeBlock;
	[SerializeField]
	private UILabel xpRewardLabel;
	[SerializeField]
	private UILabel coinRewardLabel;
	[SerializeField]
	private UILabel mlbuckRewardLabel;
	[SerializeField]
	private GameObject xpIcon;
	#endregion

	#region Public Functions

	public void ShowProgress()
	{
		ObjectivesManager objectives = ObjectivesManager.Instance;
		progressBar.value = CollectedPercent();
		xpRewardLabel.text = objectives.DailyRewardTotalValue.ToString();
		coinRewardLabel.text = objectives.DailyRewardTotalCoinReward.ToString();
		mlbuckRewardLabel.text = objectives.DailyRewardTotalMlbuckReward.ToString();
		// Coin and buck reward labels are hidden when their totals are zero; the XP label always
		// shows.
		NGUITools.SetActive(coinRewardLabel.gameObject, objectives.DailyRewardTotalCoinReward > 0);
		NGUITools.SetActive(mlbuckRewardLabel.gameObject, objectives.DailyRewardTotalMlbuckReward > 0);
		RefreshState();
	}

	public void UpdateProgress()
	{
		Sequence progressAnimation = DOTween.Sequence();
		// The tween reads and writes progressBar.value through the getter and setter over half a
		// second, starting from the bar's current value.
		progressAnimation.Append(DOTween.To(() => progressBar.value, val => progressBar.value = val, CollectedPercent(), 0.5f));
		progressAnimation.AppendCallback(RefreshState);
		progressAnimation.Play();
	}
	#endregion

	public void CollectAnimation(Action callback)
	{
		collectButton.isEnabled = false;
		Sequence collectSequence = DOTween.Sequence();
		// The pulse grows to 1.5x in 0.05 s, returns to 1x in 0.2 s, then pauses 0.25 s, so the
		// callback fires after 0.5 s.
		collectSequence.Append(xpIcon.transform.DOScale(Vector3.one * 1.5f, 0.05f));
		collectSequence.Append(xpIcon.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutSine));
		collectSequence.AppendInterval(0.25f);
		collectSequence.OnComplete(() => {
			RefreshState();
			if(callback != null)
				callback();
		});
		collectSequence.Play();
	}

	private float CollectedPercent()
	{
		int total = ObjectivesManager.Instance.GetActiveDailyObjectives().Count;
		// Zero active objectives gives 0 instead of dividing by zero; 3 of 4 complete gives 0.75.
		return total == 0 ? 0f : (float)ObjectivesManager.Instance.CompleteDailyObjectiveCount() / total;
	}

	private void RefreshState()
	{
		ObjectivesManager objectives = ObjectivesManager.Instance;
		progressLabel.text = string.Format("{0}/{1}", objectives.CompleteDailyObjectiveCount(), objectives.GetActiveDailyObjectives().Count);
		// Re-enables a button that CollectAnimation disabled; whether it shows at all depends on
		// DailyObjectiveCollectReady.
		collectButton.isEnabled = true;
		NGUITools.SetActive(collectButton.gameObject, objectives.DailyObjectiveCollectReady());
		NGUITools.SetActive(completeBlock, objectives.DailyObjectiveCompleteForDay());
	}
}
