/*
 * Shows a terms-of-service popup filled from localization keys. It reports the player's OK or
 * Cancel choice to an optional callback, then destroys the popup.
 */
using System;
using UnityEngine; 

public class DataUseAgreementPopup : MonoBehaviour
{
	[SerializeField]
	private UILabel headerText;
	[SerializeField]
	private UILabel scrollingText;
	[SerializeField]
	private UIScrollView scrollView;
	[SerializeField]
	private UIButton okButton;
	[SerializeField]
	private UIButton cancelButton;
	private Action<PopupResult> PopupCallback = null;

	public void ShowPopup(Action<PopupResult> callback = null)
	{
		PopupCallback = callback;
		headerText.text = Localization.instance.Get("$TermsOfService_Header");
		scrollingText.text = Localization.instance.Get("$TermsOfService_ScrollingText");
	}

	/// <summary>
	/// The callback is cleared after it runs, so each ShowPopup gives at most one result, even if
	/// both buttons fire.
	/// </summary>
	private void FireCallback(PopupResult result)
	{
		if (PopupCallback != null)
		{
			PopupCallback.Invoke(result);
		}
		PopupCallback = null;
	}

	private void Close()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// The callback runs before Destroy, so the caller can react while the popup still exists.
	/// </summary>
	public void OnOkayClick()
	{
		FireCallback(PopupResult.OK);
		Close();
	}

	public void OnCancelClick()
	{
		FireCallback(PopupResult.Cancel);
		Close();
	}
}
