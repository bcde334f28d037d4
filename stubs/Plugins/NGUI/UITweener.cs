// Stand-in for NGUI: UITweener and the Tween* components, which move their value over game time in Update and fire onFinished at the end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string callWhenFinished;

	[System.NonSerialized] bool mStarted;
	[System.NonSerialized] float mStartTime;
	[System.NonSerialized] float mDuration;
	[System.NonSerialized] float mAmountPerDelta = 1000f;
	[System.NonSerialized] float mFactor;
	[System.NonSerialized] List<EventDelegate> mTemp;

	public float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	protected virtual void Start() { Update(); }

	protected virtual void OnDisable() { mStarted = false; }

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
		if (!mStarted) { mStarted = true; mStartTime = time + delay; }
		if (time < mStartTime) return;
		mFactor += amountPerDelta * delta;
		if (style == Style.Loop) { if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor); }
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mAmountPerDelta = -mAmountPerDelta; }
			else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Mathf.Floor(mFactor); mAmountPerDelta = -mAmountPerDelta; }
		}
		if (style != Style.Once || (duration != 0f && mFactor <= 1f && mFactor >= 0f)) { Sample(mFactor, false); return; }
		mFactor = Mathf.Clamp01(mFactor);
		Sample(mFactor, true);
		enabled = false;
		if (current != null) return;
		current = this;
		mTemp = onFinished;
		onFinished = new List<EventDelegate>();
		EventDelegate.Execute(mTemp);
		foreach (EventDelegate ed in mTemp) if (ed != null && !ed.oneShot) EventDelegate.Add(onFinished, ed, false);
		mTemp = null;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		current = null;
	}

	public void RemoveOnFinished(EventDelegate del)
	{
		if (onFinished != null) onFinished.Remove(del);
		if (mTemp != null) mTemp.Remove(del);
	}

	/// <summary>
	/// The eased value goes straight to OnUpdate. NGUI's tweener also maps it through its
	/// animationCurve field, which this stub does not have, so Linear here stays strictly linear.
	/// </summary>
	public void Sample(float factor, bool isFinished)
	{
		float v = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn: v = 1f - Mathf.Cos(0.5f * Mathf.PI * v); break;
			case Method.EaseOut: v = Mathf.Sin(0.5f * Mathf.PI * v); break;
			case Method.EaseInOut: v = v - Mathf.Sin(v * 2f * Mathf.PI) / (2f * Mathf.PI); break;
			case Method.BounceIn: v = 1f - Bounce(1f - v); break;
			case Method.BounceOut: v = Bounce(v); break;
		}
		OnUpdate(v, isFinished);
	}

	static float Bounce(float t)
	{
		const float n = 7.5625f, d = 2.75f;
		if (t < 1f / d) return n * t * t;
		if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
		if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
		Update();
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// Unlike NGUI's Begin, this resets neither delay nor the onFinished list, so values left from
	/// an earlier use of the same component still apply.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = NGUITools.AddMissingComponent<T>(go);
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.enabled = true;
		return comp;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	float mAlpha = 1f;

	UIRect rect { get { UIRect r = GetComponent<UIRect>(); return r != null ? r : GetComponentInChildren<UIRect>(); } }

	public float value
	{
		get { UIRect r = rect; return r != null ? r.alpha : mAlpha; }
		set { UIRect r = rect; if (r != null) r.alpha = value; else mAlpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	Color mColor = Color.white;

	public Color value
	{
		// Only a UIWidget on this object or below receives the colour. NGUI's TweenColor can also
		// drive a renderer's material or a Light, which here fall through to a private field with
		// no visible effect.
		get { UIWidget w = GetComponentInChildren<UIWidget>(); return w != null ? w.color : mColor; }
		set { UIWidget w = GetComponentInChildren<UIWidget>(); if (w != null) w.color = value; else mColor = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

public class TweenWidth : UITweener
{
	public int from = 100;
	public int to = 100;

	public int value { get { return GetComponent<UIWidget>().width; } set { GetComponent<UIWidget>().width = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.RoundToInt(from * (1f - factor) + to * factor); }

	public static TweenWidth Begin(UIWidget widget, float duration, int width)
	{
		TweenWidth comp = Begin<TweenWidth>(widget.gameObject, duration);
		comp.from = widget.width;
		comp.to = width;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;

	public int value { get { return GetComponent<UIWidget>().height; } set { GetComponent<UIWidget>().height = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.RoundToInt(from * (1f - factor) + to * factor); }

	public static TweenHeight Begin(UIWidget widget, float duration, int height)
	{
		TweenHeight comp = Begin<TweenHeight>(widget.gameObject, duration);
		comp.from = widget.height;
		comp.to = height;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}
