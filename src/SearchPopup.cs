using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class is used to display a popup that has a text input field and returns the inputted value with an Ok/Cancel response
/// </summary>
public class SearchPopup : MonoBehaviour
{
    public UIInput usernameInput;
    public UISprite backing;
    public UISprite glow;
    public UILabel textLabel;
    public PopupButton okButton;
    public PopupButton cancelButton;

	/// <summary>
	/// Delegate callback for the popup result
	/// </summary>
    public event Action<PopupResult> PopupResultHandler;
	
    private void Start()
    {
 		
    }
	
	/// <summary>
	/// Text property which sizes the label to the popup backing for the text it is given
	/// </summary>
	public string Text
	{
		get
		{
			return textLabel.text;
		}
		set
		{
			textLabel.text = value;
			// Wraps text to the backing width minus 90, e.g. an x scale of 500 gives a line width
			// of 410.
			textLabel.lineWidth = Mathf.RoundToInt(backing.transform.localScale.x - 90);
			textLabel.MakePixelPerfect();
		}
	}
	
	/// <summary>
	/// This property stores the button result of the popup (OK or Cancel)
	/// </summary>
	public PopupResult Result
	{
		get;
		set;
	}
	
	/// <summary>
	/// Gets the popup result and invokes the given callback method with the result
	/// </summary>
	/// <param name='callback'>
	/// The callback method to invoke with the result of the popup
	/// </param>
	public void GetResult(Action<PopupResult> callback)
	{
		StartCoroutine(WaitForResult(callback));
	}
	
	private void Update()
	{
		// Only allow keyboard input if there are no active label popups
		if (!PopupFactory.IsLabelPopupActive)
		{
			// Escape counts as Cancel only while the cancel button is shown.
			if(Input.GetKeyDown(KeyCode.Escape) && cancelButton.gameObject.activeSelf)
			{
				OnCancelClicked();
			}
		}
	}
	
	private IEnumerator WaitForResult(Action<PopupResult> callback)
    {
		// The modal flag stays set until a button sets Result. If Result is already not None, the
		// callback runs at once inside GetResult.
		PopupFactory.IsModalPopupActive = true;
        while (Result == PopupResult.None)
            yield return null;
		PopupFactory.IsModalPopupActive = false;
        callback(Result);
    }
	
	/// <summary>
	/// Closes the popup
	/// </summary>
	public void Close()
	{

		// Destroying the object also stops a pending WaitForResult, which then neither clears
		// IsModalPopupActive nor calls back.
		Destroy(gameObject);	
	}
	
	/// <summary>
	/// Callback method for when the OK button is clicked
	/// </summary>
	private void OnOKClicked()
	{
        Result = PopupResult.OK;
	}
	
	/// <summary>
	/// Callback method for when the Cancel button is clicked
	/// </summary>
	private void OnCancelClicked()
	{
		Result = PopupResult.Cancel;
	}
}
