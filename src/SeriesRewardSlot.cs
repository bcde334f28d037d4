/*
 * Shows the active series reward, using the card pack named by its first reward entry. While the
 * reward is incomplete it shows a progress bar and a count; once ready for collection it shows a
 * flare and the collect button instead. SetSeriesRewardData sets this state at once.
 * UpdateRewardData animates toward it and does nothing while the collect button is already
 * showing.
 */
using DG.Tweening;
using ObjectPersistence;
using UnityEngine;

public class SeriesRewardSlot : MonoBehaviour
{
	#region Private Data Members 

	[SerializeField]
	private CardPack cardPack;
	[SerializeField]
	private GameObject cardFlare;
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel progressLabel;
	[SerializeField]
	private GameObject progressBarBlock;
	[SerializeField]
	private UIProgressBar progressBar;
	[SerializeField]
	private UIButton collectButton;
	#endregion

	#region Public Functions
	public void SetSeriesRewardData(SeriesReward currentReward)
	{
		PackData packData = CardPackManager.Instance.GetPackConfigByName(currentReward.rewards[0]);
		cardPack.SetPackData(packData);
		titleLabel.text = packData.PackName;

		// When complete, the bar and label are left unchanged because the whole progress block is
		// hidden.
		bool complete = currentReward.ReadyForCollection();
		if(!complete)
		{
			progressBar.value = FudgedProgressScaleValue(currentReward.PercentComplete());
			progressLabel.text = string.Format("{0}/{1}", currentReward.progress, currentReward.goal);
		}

		//toggle complete/incomplete elements
		NGUITools.SetActive(cardFlare, complete);
		NGUITools.SetActive(progressBarBlock, !complete);
		NGUITools.SetActive(collectButton.gameObject, complete);
	}

	public void UpdateRewardData(SeriesReward currentReward)
	{
		//onyl update to new if we haven't advanced to next series
		if(!collectButton.gameObject.activeSelf)
		{
			bool seriesComplete = currentReward.ReadyForCollection();

			PackData packData = CardPackManager.Instance.GetPackConfigByName(currentReward.rewards[0]);
			cardPack.SetPackData(packData);
			titleLabel.text = packData.PackName;

			Sequence progressAnimtion = DOTween.Sequence();
			progressLabel.text = string.Format("{0}/{1}", currentReward.progress, currentReward.goal);
			// The tween starts from the bar's displayed value and moves toward the raw percent.
			// Each step passes through FudgedProgressScaleValue, so the bar ends on the same
			// scaled value that SetSeriesRewardData would set.
			progressAnimtion.Append(DOTween.To(() => progressBar.value, val => progressBar.value = FudgedProgressScaleValue(val), currentReward.PercentComplete(), 0.5f));
			if(seriesComplete)
			{
				progressAnimtion.Append(DOTween.To(() => progressBarBlock.GetComponent<UIWidget>().alpha, alpha => progressBarBlock.GetComponent<UIWidget>().alpha = alpha, 0, 0.25f));
			}
			
			// Alpha is reset to 1 after the toggle so the progress block is fully visible the next
			// time it is activated.
			progressAnimtion.AppendCallback(() => {
				NGUITools.SetActive(cardFlare, seriesComplete);
				NGUITools.SetActive(progressBarBlock, !seriesComplete);
				NGUITools.SetActive(collectButton.gameObject, seriesComplete);
				progressBarBlock.GetComponent<UIWidget>().alpha = 1;
			});
			
			if(seriesComplete)
			{
				progressAnimtion.Append(collectButton.transform.DOScale(Vector3.one * 1.15f, 0.25f).From(true).SetEase(Ease.OutBack));
			}
			
			progressAnimtion.Play();
		}
	}

	/// <summary>
	/// Raises low progress while keeping both ends fixed: 0 stays 0, 1 stays 1, and 0.25 becomes
	/// (0.5 + 0.25) / 2 = 0.375.
	/// </summary>
	private float FudgedProgressScaleValue(float realValue)
	{
		return (Mathf.Sqrt(realValue) + realValue) / 2;
	}
	#endregion
}
