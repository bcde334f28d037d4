/*
 * Slides a side panel open to plus half its widget width or closed to minus half, swapping the
 * slider and close icons; isShowing blocks repeat moves.
 */
using DG.Tweening;
using UnityEngine;

public class SortingPanel : MonoBehaviour
{
	bool isShowing = false;

	[SerializeField] GameObject sliderIcon;
	[SerializeField] GameObject xIcon;

	public void SlidePanel()
	{
		// Kills any running tween on the transform, so a toggle mid-slide starts from the current
		// position.
		DOTween.Kill(transform);

		if(isShowing)
		{
			HidePanel();
		}
		else
		{
			ShowPanel();
		}
	}

	public void ShowPanel()
	{
		if(isShowing)
		{
			return;
		}

		isShowing = true;

		transform.DOLocalMoveX(GetComponent<UIWidget>().width / 2f, 0.5f).SetEase(Ease.OutSine);
		xIcon.SetActive(true);
		sliderIcon.SetActive(false);
	}

	public void HidePanel()
	{
		if(!isShowing)
		{
			return;
		}
		
		isShowing = false;

		transform.DOLocalMoveX(GetComponent<UIWidget>().width / -2f, 0.25f).SetEase(Ease.OutSine);
		xIcon.SetActive(false);
		sliderIcon.SetActive(true);
	}
}
