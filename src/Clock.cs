/*
 * Shows a number of seconds as minutes and zero-padded seconds, so 125.7 becomes 2:05 and negative
 * values show 0:00.
 */
using UnityEngine;

public class Clock : MonoBehaviour
{
	[SerializeField] private UILabel timeLabel;

	public void ShowTime(double seconds)
	{
		int total = Mathf.Max(0, (int)seconds);
		timeLabel.text = string.Format("{0}:{1:00}", total / 60, total % 60);
	}
}
