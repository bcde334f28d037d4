/*
 * Drives a persistent navigation bar with back, forward/play and option buttons, reached through
 * the static Instance that Awake assigns. The static Show overloads store three click callbacks in
 * static fields and switch each button group on or off from the sprite names and labels given. The
 * scene's click handlers OnBackClicked, OnForwardClicked and OnOptionClicked then invoke whichever
 * callback is stored. Visibility is tracked in the static isVisible flag, which OnShow and OnHide
 * maintain and which Show and Hide consult before calling ScreenManager. Awake must have run
 * before any static member is used.
 */
using UnityEngine;
using System;

public class NavBar : ScreenBase
{
	[SerializeField] private UISprite backIcon;
	[SerializeField] private UISprite forwardIcon;
	[SerializeField] private UISprite optionIcon;

	[SerializeField] private GameObject backButton;
	[SerializeField] private GameObject forwardButton;
	[SerializeField] private GameObject optionButton;

	[SerializeField] private UILabel backLabel;
	[SerializeField] private UILabel forwardLabel;
	[SerializeField] private UISprite backDivider;
	[SerializeField] private UISprite forwardDivider;
	[SerializeField] private GameObject forwardTree;
	[SerializeField] private GameObject playButton;
	[SerializeField] private GameObject playDisabledOverlay;

	[SerializeField] private UISprite forwardArrow;
	[SerializeField] private UISprite backArrow;


	public static readonly string DefaultBackSpriteName = "Back_Icon";
	public static readonly string DefaultForwardSpriteName = "Play_Icon";

	private static bool isVisible = false; // Note: easier to use a static bool vs. trying to keep track of references to the NavBar.

	/// <summary>
	/// Assigned in Awake. Every static property and Show dereference it, so they throw
	/// NullReferenceException until a NavBar has woken. With several NavBars, the last one to wake
	/// is used.
	/// </summary>
	public static NavBar Instance = null;

	/// <summary>
	/// Static, so each Show call replaces these callbacks and Hide clears them, even when the
	/// screen was already visible.
	/// </summary>
	private static Action onBackCallback;
	private static Action onForwardCallback;
	private static Action onOptionCallback;

	/// <summary>
	/// These static properties only forward to the serialized fields of Instance.
	/// </summary>
	public static UISprite BackIcon { get {return Instance.backIcon;} set {Instance.backIcon = value;} }
	public static UISprite ForwardIcon { get {return Instance.forwardIcon;} set {Instance.forwardIcon = value;} }
	public static UISprite OptionIcon { get {return Instance.optionIcon;} set {Instance.optionIcon = value;} }

	public static GameObject BackButton { get {return Instance.backButton;} }
	public static GameObject ForwardButton { get {return Instance.forwardButton;} }
	public static GameObject OptionButton { get {return Instance.optionButton;} set {Instance.optionButton = value;} }

	public static UILabel BackLabel { get { return Instance.backLabel; } set { Instance.backLabel = value; } }
	public static UILabel ForwardLabel { get { return Instance.forwardLabel; } set { Instance.forwardLabel = value; } }
	public static UISprite BackDivider { get { return Instance.backDivider; } set { Instance.backDivider = value; } }
	public static UISprite ForwardDivider { get { return Instance.forwardDivider; } set { Instance.forwardDivider = value; } }
	public static UISprite ForwardArrow { get { return Instance.forwardArrow; } set { Instance.forwardArrow = value; } }
	public static UISprite BackArrow { get { return Instance.backArrow; } set { Instance.backArrow = value; } }

	/// <summary>
	/// Set up the Singleton's reference to this NavBar.
	/// </summary>
	void Awake()
	{
		Instance = this;
	}
	#region Functional Logic
	
	/// <summary>
	/// Shows this screen and sets up its back, forward and option buttons.
	/// </summary>
	public static void Show(Action onBackCallback, string backSpriteName, string backButtonLabel,
							Action onForwardCallback, string forwardSpriteName, string forwardButtonLabel,
							Action onOptionCallback, string optionSpriteName)
	{
		// Show this screen, if it is not already visible
		if(!isVisible)
			ScreenManager.ShowScreenPersistent("NavBar");

		NavBar.onBackCallback = onBackCallback;
		NavBar.onForwardCallback = onForwardCallback;
		NavBar.onOptionCallback = onOptionCallback;

		// A null or empty sprite name hides the whole back group, including the button's parent.
		// The label text is written in both branches.
		if (!String.IsNullOrEmpty(backSpriteName))
		{
			BackButton.gameObject.SetActive(true);
			BackButton.GetComponent<UIButton>().isEnabled = true;
			BackArrow.gameObject.SetActive(true);
			BackDivider.gameObject.SetActive(true);
			// The parent must be re-enabled here because the else branch deactivates it.
			// Activating the children alone would leave them hidden under an inactive parent.
			BackButton.transform.parent.gameObject.SetActive(true);
			BackIcon.spriteName = backSpriteName;
			BackLabel.text = backButtonLabel;
		}
		else
		{
			BackButton.transform.parent.gameObject.SetActive(false);
			BackLabel.text = backButtonLabel;
			BackButton.gameObject.SetActive(false);
			BackArrow.gameObject.SetActive(false);
			BackDivider.gameObject.SetActive(false);
		}

		// Same rule as the back group: a non-empty sprite name shows and re-enables the forward
		// group, and null or empty hides it.
		if (!String.IsNullOrEmpty(forwardSpriteName))
		{
			ForwardButton.gameObject.SetActive(true);
			ForwardButton.GetComponent<UIButton>().isEnabled = true;
			ForwardArrow.gameObject.SetActive(true);
			ForwardDivider.gameObject.SetActive(true);
			ForwardButton.transform.parent.gameObject.SetActive(true);
			ForwardIcon.spriteName = forwardSpriteName;
			ForwardLabel.text = forwardButtonLabel;	
		}
		else
		{
			ForwardButton.transform.parent.gameObject.SetActive(false);
			ForwardLabel.text = forwardButtonLabel;
			ForwardButton.gameObject.SetActive(false);
			ForwardArrow.gameObject.SetActive(false);
			ForwardDivider.gameObject.SetActive(false);
		}

		// This is an exact, case-sensitive match. "PLAY" swaps the forward tree for the play
		// button, while "Play" or any other label keeps the tree.
		if (forwardButtonLabel == "PLAY")
		{
			// First, hide the tree.
			Instance.forwardTree.SetActive(false);

			// Next, set the play button up
			Instance.playButton.SetActive(true);

			// With no forward callback, the play button shows the disabled overlay and stops its
			// scale and position tweens. Passing true to GetComponentInChildren makes it search
			// inactive children too.
			if (onForwardCallback == null)
			{
				Instance.playDisabledOverlay.SetActive(true);
				Instance.playButton.GetComponentInChildren<TweenScale>(true).enabled = false;
				Instance.playButton.GetComponentInChildren<TweenPosition>(true).enabled = false;
			}
			else
			{
				Instance.playDisabledOverlay.SetActive(false);
				Instance.playButton.GetComponentInChildren<TweenScale>(true).enabled = true;
				Instance.playButton.GetComponentInChildren<TweenPosition>(true).enabled = true;
			}
		}
		else
		{
			// First, set the tree up
			Instance.forwardTree.SetActive(true);

			// Next, hide the play button
			Instance.playButton.SetActive(false);
		}

		// Only null hides the option button. An empty string still shows it with an empty sprite
		// name. MakePixelPerfect resizes the sprite to its native dimensions.
		if (optionSpriteName != null)
		{
			OptionButton.SetActive(true);
			OptionIcon.spriteName = optionSpriteName;
			OptionIcon.MakePixelPerfect();
		}
		else
		{
			OptionButton.SetActive(false);
		}
	}

	/// <summary>
	/// Show this instance.
	/// </summary>
	public static void Show(Action onBackCallback, string backSpriteName, string backButtonName,
		Action onForwardCallback, string forwardSpriteName, string forwardButtonName)
	{
		// Passes null for both option arguments, so this overload always hides the option button.
		Show(onBackCallback, backSpriteName, backButtonName, onForwardCallback, forwardSpriteName, forwardButtonName, null, null);
	}

	/// <summary>
	/// Hides the NavBar element, if it is visible.
	/// </summary>
	public static void Hide()
	{
		// ScreenManager is called only when the bar is shown. The callbacks are cleared either
		// way, so later clicks do nothing.
		if(isVisible)
			ScreenManager.HideScreenPersistent("NavBar");

		NavBar.onBackCallback = null;
		NavBar.onForwardCallback = null;
		NavBar.onOptionCallback = null;		
	}

	#endregion
	
	#region Input Handling

	/// <summary>
	/// These overrides keep isVisible in step with the screen's actual state. Show and Hide rely on
	/// that flag to avoid showing or hiding the screen twice.
	/// </summary>
	protected override void OnShow() { isVisible = true; }

	protected override void OnHide() { isVisible = false; }

	/// <summary>
	/// Forwards the OnBack event to any registered delegates.
	/// </summary>
	public void OnBackClicked()
	{
		// The null check makes a click a no-op after Hide or when Show was given a null callback.
		if(onBackCallback != null)
			onBackCallback();
	}

	/// <summary>
	/// This only toggles the overlay. It leaves onForwardCallback and the tweens unchanged, so
	/// OnForwardClicked still invokes a stored callback.
	/// </summary>
	public static void DisableForwardButton()
	{
		Instance.playDisabledOverlay.SetActive(true);
	}

	public static void EnableForwardButton()
	{
		Instance.playDisabledOverlay.SetActive(false);
	}

	/// <summary>
	/// Forwards the OnForward event to any registered delegates.
	/// </summary>
	public void OnForwardClicked()
	{
		if(onForwardCallback != null)
			onForwardCallback();
	}

	/// <summary>
	/// Forwards the OnOption event to any registered delegates.
	/// </summary>
	public void OnOptionClicked()
	{
		if (onOptionCallback != null)
			onOptionCallback();
	}

	#endregion
}
