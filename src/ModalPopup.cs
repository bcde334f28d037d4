/*
 * Holds a popup's answer and hands it to one callback, whichever comes first: a button press or
 * the GetResult call. The first press fixes Result, and a later GetResult call still receives it
 * at once.
 */
using System;
using UnityEngine;

public class ModalPopup : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel textLabel;
	public UISprite backing;
	public UIButton okButton;
	public UIButton cancelButton;
	public UIButton yesButton;
	public UIButton noButton;

	private Action<PopupResult> callback;

	public PopupResult Result { get; private set; }

	public string Text { get { return textLabel.text; } set { textLabel.text = value; } }

	public string Title { get { return titleLabel.text; } set { titleLabel.text = value; } }

	public void GetResult(Action<PopupResult> callback)
	{
		this.callback = callback;
		// The popup is already answered, so the callback runs now instead of waiting.
		if (Result != PopupResult.None)
			Finish();
	}

	public void Close()
	{
		Destroy(gameObject);
	}

	/// <summary>Puts another object (an extra panel of the popup) under the popup at that position.</summary>
	public void ParentExtras(GameObject extras, Vector3 localPosition)
	{
		extras.transform.parent = transform;
		extras.transform.localPosition = localPosition;
		extras.SetActive(true);
	}

	public void OnOKClicked() { Press(PopupResult.OK); }

	public void OnCancelClicked() { Press(PopupResult.Cancel); }

	public void OnYesClicked() { Press(PopupResult.Yes); }

	public void OnNoClicked() { Press(PopupResult.No); }

	public void OnLaterClicked() { Press(PopupResult.Later); }

	protected void Press(PopupResult result)
	{
		// Later presses are ignored, so the answer cannot change.
		if (Result != PopupResult.None)
			return;
		Result = result;
		if (callback != null)
			Finish();
	}

	private void Finish()
	{
		Action<PopupResult> call = callback;
		// The callback is cleared before the call, so each registered callback runs once even if
		// it registers again or the popup is pressed again.
		callback = null;
		call(Result);
	}
}
