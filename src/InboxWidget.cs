using System.Collections;
using UnityEngine;
using DG.Tweening;

///<summary>
///Inbox widget that fades and slides in and out
///</summary>
[RequireComponent(typeof(UIWidget))]
public class InboxWidget : MonoBehaviour {
	[SerializeField] private Vector3 hiddenPosition;
	[SerializeField] private float transitionTime;

	Vector3 startingPosition;

	private void Awake() {
		// The resting position is captured once, and every hidden position is an offset from it.
		startingPosition = transform.localPosition;
	}

	///<summary>
	///Reveal our widget via coroutine
	///</summary>
	public IEnumerator Show(bool immediate = false) {
		// Passing immediate gives a zero-length tween instead of the set transition time.
		yield return FadeWidget(gameObject.GetComponent<UIWidget>(), 1, immediate ? 0 : transitionTime);
	}

	///<summary>
	///Hide our widget via coroutine
	///</summary>
	public IEnumerator Hide(bool immediate = false) {
		yield return FadeWidget(gameObject.GetComponent<UIWidget>(), 0, immediate ? 0 : transitionTime);
	}

	///<summary>
	///Just set us all hidden
	///</summary>
	public void SetHidden(bool hidden) {
		GetComponent<UIWidget>().alpha = hidden ? 0.0f : 1.0f;
		transform.localPosition = hidden ? startingPosition + hiddenPosition : startingPosition;
	}

	//Coroutine that holds off while we're animating ourselves around
	private IEnumerator FadeWidget(UIWidget widget, float destAlpha, float time) {
		var fading = true;
		DOTween.To(() => widget.alpha, val => widget.alpha = val, destAlpha, time).OnComplete(() => {
			fading = false;
		});
		// Any target alpha above zero counts as showing and moves back to the resting position.
		if(destAlpha > 0.0f) {
			transform.DOLocalMove(startingPosition, time).SetEase(Ease.InOutQuad);
		} else {
			// SetRelative treats hiddenPosition as an offset, so (0,-100,0) from a start of
			// (0,50,0) ends at (0,-50,0).
			transform.DOLocalMove(hiddenPosition, time).SetEase(Ease.InOutQuad).SetRelative();
		}

		//Wait here
		while(fading) {
			yield return null;
		}
	}
}
