/*
 * Drives the pack-opening Animator: it sets the Tier integer, fires the OpenPack or SkipOpen
 * trigger, and raises OnPackOpenAnimComplete once for each opening.
 */
using System;
using UnityEngine;

using ObjectPersistence;

public class CardPackAnim : MonoBehaviour
{
	[SerializeField]
	private Animator animator;

	private bool opening;

	public event Action OnPackOpenAnimComplete;

	public void SetAnimTier(PackData.PackType tier)
	{
		animator.SetInteger("Tier", (int)tier);
	}

	public void RunPackOpenAnimation()
	{
		opening = true;
		animator.SetTrigger("OpenPack");
	}

	public void SkipPackOpenAnim()
	{
		animator.SetTrigger("SkipOpen");
		PackOpenAnimationComplete();
	}

	// Animation event at the end of the pack open clip.
	public void PackOpenAnimationComplete()
	{
		// The opening flag lets completion fire only once, whichever arrives first of a skip and
		// the clip's end event. It does not fire at all unless RunPackOpenAnimation ran.
		if (!opening)
			return;

		opening = false;
		// Clears an OpenPack trigger that may still be pending after a skip.
		animator.ResetTrigger("OpenPack");
		if (OnPackOpenAnimComplete != null)
			OnPackOpenAnimComplete();
	}
}
