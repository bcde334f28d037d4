/*
 * Counts a remaining time down each frame, shows it as text and exposes the share left as Fill,
 * from 0 to 1. Setting a total makes Fill track remaining divided by total. Without a total, Fill
 * changes only through ShowFill. The static helpers format durations and ordinal numbers.
 */
using System;
using UnityEngine;

public class CircleClock : MonoBehaviour
{
	[SerializeField] private UILabel timeLabel;

	private TimeSpan total;
	private TimeSpan remaining;

	public TimeSpan Remaining { get { return remaining; } }

	public float Fill { get; private set; }

	public void SetTimeRemaining(TimeSpan totalTime, TimeSpan timeRemaining)
	{
		total = totalTime;
		SetTimeRemaining(timeRemaining);
	}

	public void SetTimeRemaining(TimeSpan timeRemaining)
	{
		// Negative input is clamped to zero, which also stops the countdown in Update.
		remaining = timeRemaining < TimeSpan.Zero ? TimeSpan.Zero : timeRemaining;
		Refresh();
	}

	public void ShowFill(float percentage)
	{
		Fill = Mathf.Clamp01(percentage);
	}

	private void Update()
	{
		if (remaining <= TimeSpan.Zero)
			return;
		// Time.deltaTime is scaled game time, so a timeScale of zero pauses the clock.
		remaining -= TimeSpan.FromSeconds(Time.deltaTime);
		if (remaining < TimeSpan.Zero)
			remaining = TimeSpan.Zero;
		Refresh();
	}

	private void Refresh()
	{
		if (timeLabel != null)
			timeLabel.text = FormatTime(remaining);
		if (total > TimeSpan.Zero)
			ShowFill((float)(remaining.TotalSeconds / total.TotalSeconds));
	}

	public static string FormatTime(CircleClock clock)
	{
		return FormatTime(clock.remaining);
	}

	public static string FormatTime(long seconds)
	{
		return FormatTime(TimeSpan.FromSeconds(seconds));
	}

	public static string FormatTime(TimeSpan time)
	{
		if (time < TimeSpan.Zero)
			time = TimeSpan.Zero;
		// Shows the two largest units: 90000 s gives "1d 1h", 3700 s gives "1h 1m" and 75 s gives
		// "1m 15s".
		if (time.TotalDays >= 1)
			return string.Format("{0}d {1}h", (int)time.TotalDays, time.Hours);
		if (time.TotalHours >= 1)
			return string.Format("{0}h {1}m", (int)time.TotalHours, time.Minutes);
		return string.Format("{0}m {1}s", time.Minutes, time.Seconds);
	}

	public static string AddOrdinal(int number)
	{
		// Zero and negative numbers get no suffix, and numbers ending in 11 to 13 take "th", so
		// 112 gives 112th but 101 gives 101st.
		if (number <= 0)
			return number.ToString();
		switch (number % 100)
		{
			case 11:
			case 12:
			case 13:
				return number + "th";
		}
		switch (number % 10)
		{
			case 1: return number + "st";
			case 2: return number + "nd";
			case 3: return number + "rd";
			default: return number + "th";
		}
	}
}
