/*
 * Runs full-screen fades on a singleton UIPanel by queuing fade requests and playing them one at a
 * time with iTween. AddFade enqueues a request and calls StartFade, which begins the next one only
 * when none is running; iTween drives FadeUpdate to set the panel alpha and then calls
 * FadeComplete, which runs the request's callback and starts the next. When the queue empties
 * after a fade out, Hide deactivates the panel and destroys any content parented under the
 * container.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FadeToBlack : MonoBehaviour
{
	/// <summary>
	/// Every static method goes through this, so a FadeToBlack must have run Awake first.
	/// </summary>
	public static FadeToBlack Instance
	{
		get
		{
			return FadeToBlack._instance;
		}
	}

	private void Awake()
	{
		FadeToBlack._instance = this;
		base.gameObject.SetActive(true);
	}

	public static void FadeIn(float time, float delay, iTween.EaseType easeType = iTween.EaseType.easeInExpo, Action completeFunc = null, GameObject content = null)
	{
		FadeToBlack.Instance.AttachContent(content);
		FadeToBlack.Instance.AddFade(true, time, delay, easeType, completeFunc);
	}

	public static void FadeOut(float time, float delay, iTween.EaseType easeType, Action completeFunc, GameObject content = null)
	{
		FadeToBlack.Instance.AttachContent(content);
		FadeToBlack.Instance.AddFade(false, time, delay, easeType, completeFunc);
	}

	/// <summary>
	/// The fade in is queued with no callback, so completeFunc runs only once, after the fade out
	/// finishes.
	/// </summary>
	public static void FadeInOut(float timeIn, float delayIn, iTween.EaseType easeTypeIn, float timeOut, float delayOut, iTween.EaseType easeTypeOut, Action completeFunc, GameObject content)
	{
		FadeToBlack.Instance.AttachContent(content);
		FadeToBlack.Instance.AddFade(true, timeIn, delayIn, easeTypeIn, null);
		FadeToBlack.Instance.AddFade(false, timeOut, delayOut, easeTypeOut, completeFunc);
	}

	public static void FadeOutIn(float timeOut, float delayOut, iTween.EaseType easeTypeOut, float timeIn, float delayIn, iTween.EaseType easeTypeIn, Action completeFunc, GameObject content)
	{
		FadeToBlack.Instance.AttachContent(content);
		FadeToBlack.Instance.AddFade(false, timeOut, delayOut, easeTypeOut, null);
		FadeToBlack.Instance.AddFade(true, timeIn, delayIn, easeTypeIn, completeFunc);
	}

	public static void Hide()
	{
		if (FadeToBlack.Instance.m_panel)
		{
			FadeToBlack.Instance.m_panel.cachedGameObject.SetActive(false);
		}
		// Clearing the queue and the running flag drops pending fades; a tween already in progress
		// is not stopped here.
		FadeToBlack.Instance.m_fadeParamStack.Clear();
		FadeToBlack.Instance.m_running = false;
		if (FadeToBlack.Instance.m_contentContainer)
		{
			foreach (Transform child in FadeToBlack.Instance.m_contentContainer.transform)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
	}

	public static void Show()
	{
		FadeToBlack.Instance.m_panel.alpha = 1f;
		FadeToBlack.Instance.m_panel.cachedGameObject.SetActive(true);
	}

	private void StartFade()
	{
		if (!this.m_running && this.m_fadeParamStack.Count > 0)
		{
			this.m_running = true;
			this.m_runningFade = this.m_fadeParamStack.Dequeue();
			// Each fade starts from a fixed alpha, 0 for a fade in and 1 for a fade out, whatever
			// alpha the previous fade left.
			this.m_panel.alpha = ((!this.m_runningFade.FadeIn) ? 1f : 0f);
			this.m_panel.cachedGameObject.SetActive(true);
			// The tween ignores Time.timeScale, so fades still play while the game is paused.
			iTween.ValueTo(this.m_panel.cachedGameObject, iTween.Hash(new object[]
			{
				"from",
				this.m_panel.alpha,
				"to",
				(!this.m_runningFade.FadeIn) ? 0f : 1f,
				"time",
				this.m_runningFade.Time,
				"delay",
				this.m_runningFade.Delay,
				"easetype",
				this.m_runningFade.EaseType,
				"ignoretimescale",
				true,
				"onupdate",
				"FadeUpdate",
				"onupdatetarget",
				base.gameObject,
				"oncomplete",
				"FadeComplete",
				"oncompletetarget",
				base.gameObject
			}));
		}
	}

	private void AddFade(bool fadeIn, float time, float delay, iTween.EaseType easeType, Action completeFunc)
	{
		this.m_fadeParamStack.Enqueue(new FadeToBlack.FadeParams
		{
			FadeIn = fadeIn,
			Time = time,
			Delay = delay,
			EaseType = easeType,
			CompleteFunc = completeFunc
		});
		this.StartFade();
	}

	private void FadeUpdate(float value)
	{
		this.m_panel.alpha = value;
	}

	private void FadeComplete()
	{
		if (this.m_runningFade.CompleteFunc != null)
		{
			this.m_runningFade.CompleteFunc();
		}
		this.m_running = false;
		// When nothing is queued, a finished fade out ends by hiding the panel and clearing
		// content, while a finished fade in leaves the screen black.
		if (this.m_fadeParamStack.Count == 0 && !this.m_runningFade.FadeIn)
		{
			FadeToBlack.Hide();
		}
		else
		{
			this.StartFade();
		}
	}

	public void AttachContent(GameObject content)
	{
		if (content != null)
		{
			// Content is reparented under the container, so Hide destroys it along with the fade.
			content.transform.parent = this.m_contentContainer.transform;
		}
	}

	[SerializeField]
	public UIPanel m_panel;

	[SerializeField]
	private GameObject m_contentContainer;

	private static FadeToBlack _instance;

	private FadeToBlack.FadeParams m_runningFade;

	private bool m_running;

	private Queue<FadeToBlack.FadeParams> m_fadeParamStack = new Queue<FadeToBlack.FadeParams>();

	private struct FadeParams
	{
		public bool FadeIn;

		public float Time;

		public float Delay;

		public iTween.EaseType EaseType;

		public Action CompleteFunc;
	}
}
