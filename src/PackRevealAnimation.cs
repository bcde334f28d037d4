/*
 * Drives the card's deal and leave animations through Animator triggers and tracks progress in
 * RevealState. Animation events call RevealAnimationComplete and LeaveAnimationComplete.
 * HandleNextClick moves the sequence on by skipping to full reveal, starting the leave, or
 * speeding up a leave already running. The guards compare states by their order, so the enum order
 * matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PackRevealAnimation : MonoBehaviour
{
	private enum RevealState
	{
		None,
		Revealing,
		Revealed,
		ReadyToLeave,
		Leaving,
		Complete
	}

	private RevealState revealState;
	public event Action<bool> OnRevealComplete;
	public event Action OnLeaveComplete;

	private bool revealSkipped;

	public void RevealAnimationComplete()
	{
		GetComponent<Animator>().ResetTrigger("IsCardDealt");
		// The guard raises OnRevealComplete once, even when a skip and the animation's own event
		// both call this method.
		if (revealState < RevealState.Revealed)
		{
			if (OnRevealComplete != null)
			{
				OnRevealComplete(revealSkipped);
			}

			revealState = RevealState.Revealed;
			StartCoroutine(SitRevealedAndIdle());
		}
	}

	private IEnumerator SitRevealedAndIdle()
	{
		// For 0.25 seconds after the reveal the state stays Revealed, and HandleNextClick ignores
		// clicks during that time.
		yield return new WaitForSeconds(0.25f);
		revealState = RevealState.ReadyToLeave;
	}

	public void LeaveAnimationComplete()
	{
		GetComponent<Animator>().ResetTrigger("IsCardLeaving");
		if (revealState < RevealState.Complete)
		{
			if (OnLeaveComplete != null)
			{
				OnLeaveComplete();
			}

			revealState = RevealState.Complete;
		}
	}

	public void StartRevealAnimationSequence()
	{
		revealState = RevealState.Revealing;
		GetComponent<Animator>().SetTrigger("IsCardDealt");
	}

	public void StartLeaveAnimation()
	{
		revealState = RevealState.Leaving;
		GetComponent<Animator>().SetTrigger("IsCardLeaving");
	}

	public void HandleNextClick()
	{
		if (revealState == RevealState.Revealing)
		{
			GetComponent<Animator>().SetTrigger("SkipToFullReveal");
			// Listeners receive true, which tells them the reveal was cut short.
			revealSkipped = true;
			RevealAnimationComplete();
		}
		else if (revealState == RevealState.ReadyToLeave)
		{
			StartLeaveAnimation();
		}
		else if (revealState == RevealState.Leaving)
		{
			// A click while leaving plays the rest of the leave at double speed.
			GetComponent<Animator>().speed = 2f;
		}
	}
}
