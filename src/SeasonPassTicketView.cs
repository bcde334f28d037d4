/*
 * Drives the season-pass ticket visuals: it toggles check, cross and premium badge objects from
 * the purchase flags and shows a reward message that rises and fades out.
 */
using UnityEngine;
using DG.Tweening;

public class SeasonPassTicketView : MonoBehaviour
{
	[SerializeField]
	private GameObject premiumCheck;
	[SerializeField]
	private GameObject premiumCross;
	[SerializeField]
	private GameObject spLabel;
	[SerializeField]
	private GameObject sppIcon;
	[SerializeField]
	private UILabel rewardLabel;

	private Vector3 rewardLabelStartPosition;
	private bool rewardLabelStartCaptured;
	
	/// <summary>
	/// Check shows for either purchase. Cross shows only with neither. spLabel shows only for
	/// premium without plus. sppIcon shows only when both are set. So plus without premium shows
	/// the check with no badge.
	/// </summary>
	public void SetState(ObjectPersistence.SeasonProgress currentProgress)
	{
		premiumCheck.SetActive(currentProgress.premiumPurchased || currentProgress.premiumPlusPurchased);
		premiumCross.SetActive(currentProgress.premiumPurchased == false && currentProgress.premiumPlusPurchased == false);
		spLabel.SetActive(currentProgress.premiumPurchased == true && currentProgress.premiumPlusPurchased == false);
		sppIcon.SetActive(currentProgress.premiumPurchased == true && currentProgress.premiumPlusPurchased == true);
	}

	public void ShowIfPlusPurchased(ObjectPersistence.SeasonProgress currentProgress)
	{
		premiumCheck.SetActive(currentProgress.premiumPlusPurchased);
		premiumCross.SetActive(!currentProgress.premiumPlusPurchased);
		spLabel.SetActive(false);
		sppIcon.SetActive(true);
	}

	public void ShowPlusNotPurchased() {
		premiumCheck.SetActive(false);
		premiumCross.SetActive(true);
		spLabel.SetActive(false);
		sppIcon.SetActive(true);
	}

	public void ShowPlusIsPurchased() {
		premiumCheck.SetActive(true);
		premiumCross.SetActive(false);
		spLabel.SetActive(false);
		sppIcon.SetActive(true);
	}

	public void ShowRewardMessage(string message)
	{
		// The start position is captured once, so each later call resets to the same spot instead
		// of the one left by an earlier tween.
		if (!rewardLabelStartCaptured)
		{
			rewardLabelStartPosition = rewardLabel.transform.localPosition;
			rewardLabelStartCaptured = true;
		}
		// Kills both tweens before resetting: the move tween targets the transform and the fade
		// tween targets the label through SetTarget.
		rewardLabel.transform.DOKill();
		DOTween.Kill(rewardLabel);
		rewardLabel.transform.localPosition = rewardLabelStartPosition;
		rewardLabel.alpha = 1f;

		rewardLabel.text = message;
		rewardLabel.gameObject.SetActive(true);

		// SetRelative makes the 20 a rise above the reset position over one second, alongside the
		// one-second fade to alpha 0; the label stays active but invisible afterwards.
		Tweener tweener = rewardLabel.transform.DOLocalMoveY(20f, 1f).SetRelative().SetEase(Ease.OutSine);
		DOTween.To(()=> rewardLabel.alpha, x=> rewardLabel.alpha = x, 0, 1).SetTarget(rewardLabel);
	}
}
