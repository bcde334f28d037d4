/*
 * Animates one result row. PreanimSetup zeroes its widget alpha, and BringInBox then fades it in
 * while shrinking it from double size over 0.25 s. PunchScaleRewardBlock scales the reward block
 * up to 1.15 and back.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class ResultScreenRow : MonoBehaviour
{
	[SerializeField] GameObject rewardBlock;

	public IEnumerator PunchScaleRewardBlock()
	{
		bool animating = true;

		rewardBlock.transform.DOScale( Vector3.one * 1.15f, .1f ).SetLoops(2, LoopType.Yoyo).OnComplete( ()=>
		{
			animating = false;
		});

		while( animating )
		{
			yield return null;
		}
	}

	public void PreanimSetup()
	{
		GetComponent<UIWidget>().alpha = 0.0f;
	}

	public IEnumerator BringInBox()
	{
		bool animRunning = true;
		float animTime = .25f;

		// From() makes scale 2 the start and the current scale the end.
		transform.DOScale( Vector3.one * 2, animTime ).From().OnComplete( ()=>
		{
			animRunning = false;
		}).SetEase(DG.Tweening.Ease.OutBack);

		TweenAlpha.Begin( gameObject, animTime, 1);

		while( animRunning )
		{
			yield return null;
		}
	}
}
