using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// This is the script attached to the prefab for the
/// rate app popup.
/// </summary>
public class RateAppPopup : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// This is the popup's text label
    /// </summary>
    public UILabel textLabel;

    /// <summary>
    /// This is the popup's sprite.
    /// </summary>
    public UISprite backing;

    /// <summary>
    /// This is the image that will be displayed in the popup
    /// </summary>
    public UISprite popupImage;

    /// <summary>
    /// This is the popup's "OK" button.
    /// </summary>
    public UIButton rateAppButton;

    /// <summary>
    /// This is the cancel button.
    /// </summary>
    public UIButton notNowButton;

    /// <summary>
    /// This is the cancel button.
    /// </summary>
    public UIButton neverButton;
    #endregion

    #region Properties

    /// <summary>
    /// The text of the popup
    /// </summary>
    public string Text
    {
        get { return textLabel.text; }
        // Line width follows the backing width minus 10, so a backing 300 wide gives a line width
        // of 290.
        set { textLabel.text = value; textLabel.lineWidth = Mathf.RoundToInt(backing.transform.localScale.x - 10f); textLabel.MakePixelPerfect(); }
    }

    /// <summary>
    /// The width of the popup. 
    /// </summary>
    public float Width
    {
        get { return backing.transform.localScale.x; }
        set
        {
            backing.transform.localScale = new Vector3(value, backing.transform.localScale.y, backing.transform.localScale.z);
            // Keep the label's line width in step with the new backing width, the same way the
            // Text setter does.
            textLabel.lineWidth = Mathf.RoundToInt(backing.transform.localScale.x - 10f); 
            backing.MakePixelPerfect();
        }
    }

    /// <summary>
    /// The height of the popup
    /// </summary>
    public float Height
    {
        get { return backing.transform.localScale.y; }
        set { backing.transform.localScale = new Vector3(backing.transform.localScale.x, value, backing.transform.localScale.z); backing.MakePixelPerfect(); }
    }

    /// <summary>
    /// The result of the popup.
    /// </summary>
    public PopupResult Result { set; get; }

    #endregion

    #region Public Functions

    /// <summary>
    /// Gets the result of the specified popup.
    /// </summary>
    public void GetResult( Action<PopupResult> callback )
    {
        // If Result is already set, the callback runs during this call. Otherwise it runs on a
        // later frame.
        StartCoroutine( WaitForResult( callback ) );
    }

    private IEnumerator WaitForResult( Action<PopupResult> callback )
    {
        PopupFactory.IsModalPopupActive = true;
        // Result stays None until a button click or Escape sets it. It is checked once per frame.
        while ( Result == PopupResult.None )
            yield return null;
        PopupFactory.IsModalPopupActive = false;
        callback( Result );
    }

    /// <summary>
    /// Closes this popup.
    /// </summary>
    public void Close()
    {
        Destroy( gameObject );
    }

    /// <summary>
    /// Callback for when a button is clicked.
    /// </summary>
    public void OnButtonClicked()
    {
        // The clicked button must carry a PopupButton, whose Result becomes this popup's result.
        Result = ButtonInputMonitor.Instance.CurrentButton.GetComponent<PopupButton>().Result;
    }

    #endregion

    #region Private Functions

    private void Update()
    {
        // Escape counts as choosing OK.
        if( Input.GetKeyDown( KeyCode.Escape ) )
            Result = PopupResult.OK;
    }

    #endregion
}
