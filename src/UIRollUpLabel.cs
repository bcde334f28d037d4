/*
 * Animates a number between two values over a duration. Begin reuses or adds the component, resets
 * its state and enables it. Each Update writes the rounded value to a UILabel on the object, if
 * there is one, and reports it to onUpdate. At the end it disables itself and calls onComplete.
 * Begin clears both callbacks, so set them after calling it.
 */
using System;
using UnityEngine;

public class UIRollUpLabel : MonoBehaviour
{
	public Action<object> onUpdate;
	public Action onComplete;

	private float from;
	private float to;
	private float duration;
	private float elapsed;
	private iTween.EaseType easeType;
	private bool integral;

	public static UIRollUpLabel Begin(GameObject go, int from, int to, float duration)
	{
		return Begin(go, from, to, duration, iTween.EaseType.linear);
	}

	// A roll over whole numbers hands its listeners ints; one over floats hands them floats.
	public static UIRollUpLabel Begin(GameObject go, int from, int to, float duration, iTween.EaseType easeType)
	{
		// The float overload resets integral to false, so integral is set only after that call.
		UIRollUpLabel roll = Begin(go, (float)from, (float)to, duration, easeType);
		roll.integral = true;
		return roll;
	}

	public static UIRollUpLabel Begin(GameObject go, float from, float to, float duration)
	{
		return Begin(go, from, to, duration, iTween.EaseType.linear);
	}

	public static UIRollUpLabel Begin(GameObject go, float from, float to, float duration, iTween.EaseType easeType)
	{
		UIRollUpLabel roll = go.GetComponent<UIRollUpLabel>();
		if (roll == null)
			roll = go.AddComponent<UIRollUpLabel>();
		roll.from = from;
		roll.to = to;
		roll.duration = duration;
		roll.easeType = easeType;
		roll.elapsed = 0f;
		roll.integral = false;
		roll.onUpdate = null;
		roll.onComplete = null;
		roll.enabled = true;
		return roll;
	}

	private void Update()
	{
		elapsed += Time.deltaTime;
		// A duration of zero or less jumps to the end value on the first Update.
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		// Ease types other than these two run linearly; easeOutQuad halfway gives t 0.75, so a
		// roll from 0 to 100 shows 75.
		if (easeType == iTween.EaseType.easeOutCubic)
			t = 1f - (1f - t) * (1f - t) * (1f - t);
		else if (easeType == iTween.EaseType.easeOutQuad)
			t = 1f - (1f - t) * (1f - t);
		float current = from + (to - from) * t;
		int value = Mathf.RoundToInt(current);
		UILabel label = GetComponent<UILabel>();
		if (label != null)
			label.text = value.ToString();
		if (onUpdate != null)
			onUpdate(integral ? (object)value : current);
		if (elapsed < duration)
			return;
		enabled = false;
		if (onComplete != null)
			onComplete();
	}
}
