/*
 * Text popup that, when timeout is above zero, closes after that many unscaled seconds. It then
 * shows an error popup with timeoutMessage, if one is set, and passes the message to onTimeout.
 */
using System;
using UnityEngine;

public class LabelPopup : MonoBehaviour
{
	public UILabel textLabel;
	public float timeout;
	public string timeoutMessage;
	public Action<string> onTimeout;

	private float elapsed;

	public string Text { get { return textLabel.text; } set { textLabel.text = value; } }

	private void Update()
	{
		if (timeout <= 0f)
			return;
		// Unscaled time keeps the countdown running while the game's time scale is slowed or zero.
		elapsed += Time.unscaledDeltaTime;
		if (elapsed < timeout)
			return;
		Close();
		if (!string.IsNullOrEmpty(timeoutMessage))
		{
			ModalPopup popup = PopupFactory.CreateModalErrorPopup(timeoutMessage, PopupButtons.OK);
			popup.GetResult(result => popup.Close());
		}
		if (onTimeout != null)
			onTimeout(timeoutMessage);
	}

	public void Close()
	{
		// Zeroing timeout stops Update from timing out again before Destroy takes effect.
		timeout = 0f;
		Destroy(gameObject);
	}
}
