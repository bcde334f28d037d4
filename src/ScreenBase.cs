/*
 * The base for screens: Awake, Start and Update call virtual hooks that subclasses override.
 * TransitionIn marks the screen as showing, activates it and calls OnShow. One frame later it
 * calls TransitionInComplete, and TransitionOut likewise leads to TransitionOutComplete, which
 * hides the screen and reports it to ScreenManager. The Escape key is handled at most once per
 * frame across all screens through a static flag.
 */
using System.Collections;
using UnityEngine;

public class ScreenBase : MonoBehaviour
{
	protected static bool consumedOnBackEvent;

	private bool showing;
	private Coroutine transition;

	public bool IsShowing { get { return showing; } }

	private void Awake()
	{
		OnAwake();
	}

	private void Start()
	{
		OnStart();
		// A screen that nothing has shown by Start is deactivated.
		if (!showing)
			gameObject.SetActive(false);
	}

	private void Update()
	{
		// Only the screen that ScreenManager names as current, matched by GameObject name,
		// responds to the key.
		if (Input.GetKeyDown(KeyCode.Escape) && !consumedOnBackEvent && ScreenManager.GetCurrentScreenName() == gameObject.name)
		{
			consumedOnBackEvent = true;
			// The reset runs on ScreenManager, so it still completes if OnBack deactivates this
			// screen.
			ScreenManager.Instance.StartCoroutine(ResetConsumedBackEvent());
			OnBack();
		}
		OnUpdate();
	}

	public virtual void OnAwake() { }

	public virtual void OnStart() { }

	public virtual void OnUpdate() { }

	protected virtual void OnShow() { }

	protected virtual void OnHide() { }

	public virtual void OnBack() { }

	public virtual void TransitionIn()
	{
		showing = true;
		gameObject.SetActive(true);
		OnShow();
		StartTransition(true);
	}

	public virtual void TransitionInComplete() { }

	public virtual void TransitionOut()
	{
		// An inactive object cannot run a coroutine, so the hide finishes at once.
		if (!gameObject.activeInHierarchy)
		{
			TransitionOutComplete();
			return;
		}
		StartTransition(false);
	}

	public virtual void TransitionOutComplete()
	{
		bool wasShowing = showing;
		showing = false;
		// OnHide runs only for a screen that was showing, so a second completion does not call it
		// again.
		if (wasShowing)
			OnHide();
		gameObject.SetActive(false);
		ScreenManager.ScreenHidden(this);
	}

	/// <summary>Hides the screen at once: its TransitionOut's work, without the transition.</summary>
	public void Hide()
	{
		TransitionOut();
		// Stops the coroutine that TransitionOut may have started, so a delayed
		// TransitionOutComplete does not follow.
		StopTransition();
		TransitionOutComplete();
	}

	private void StartTransition(bool entering)
	{
		StopTransition();
		transition = StartCoroutine(Transition(entering));
	}

	private void StopTransition()
	{
		if (transition != null)
			StopCoroutine(transition);
		transition = null;
	}

	private IEnumerator Transition(bool entering)
	{
		// Completion waits one frame.
		yield return null;
		transition = null;
		if (entering)
			TransitionInComplete();
		else
			TransitionOutComplete();
	}

	protected IEnumerator ResetConsumedBackEvent()
	{
		yield return null;
		consumedOnBackEvent = false;
	}
}
