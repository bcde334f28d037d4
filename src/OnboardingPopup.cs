/*
 * Shows a title and message, and runs an optional callback when OK is clicked.
 */
using System;
using UnityEngine;

 public class OnboardingPopup : MonoBehaviour
{
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel messageBody;
	private bool autoHide = true;
	private Action waitingCallback;

	public void ShowMessage(string title, string text, Action callback = null, bool hideOnClick = true)
	{
		titleLabel.text = title;
		messageBody.text = text;
		waitingCallback = callback;
		autoHide = hideOnClick;
	}

	public void Hide()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// The callback is cleared after one click. When hideOnClick was false, the popup stays open
	/// but later clicks do nothing until ShowMessage sets a new callback.
	/// </summary>
	public void OkClick()
	{
		if (waitingCallback != null)
		{
			waitingCallback();
		}
		if (autoHide)
		{
			Hide();
		}
		waitingCallback = null;
	}
}
