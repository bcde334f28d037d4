/*
 * Drives a UISprite's sprite name from a collider-backed enabled flag and from press input,
 * choosing among three configured names for selected, unselected and disabled looks. Changing
 * isEnabled refreshes the image, and a press on an unselected button switches it to the selected
 * sprite and runs the onClick delegates.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropDownButton : MonoBehaviour
{
	/// <summary>
	/// The enabled state lives on the Collider, not on this component; with no Collider the getter
	/// returns false and the setter does nothing.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			Collider buttonCollider = base.GetComponent<Collider>();
			return buttonCollider && buttonCollider.enabled;
		}
		set
		{
			Collider buttonCollider = base.GetComponent<Collider>();
			if (!buttonCollider)
			{
				return;
			}
			if (buttonCollider.enabled != value)
			{
				buttonCollider.enabled = value;
				UpdateImage();
			}
		}
	}

	public void SetMenuSelected(bool isSelected)
	{
		if (isSelected)
		{
			SetSprite(selectedSprite);
		}
		else
		{
			SetSprite(unselectedSprite);
		}
	}

	private void Awake()
	{
		OnStart();
	}

	private void OnStart()
	{
		if (button == null)
		{
			button = base.GetComponentInChildren<UISprite>();
		}
		UpdateImage();
		if (onClick.Count > 0)
		{
			EventDelegate.Add(onClick, onClick[0]);
		}
	}

	/// <summary>
	/// In the editor, each sprite name left empty falls back to the sprite currently shown on the
	/// button.
	/// </summary>
	private void OnValidate()
	{
		if (button != null)
		{
			if (string.IsNullOrEmpty(selectedSprite))
			{
				selectedSprite = button.spriteName;
			}
			if (string.IsNullOrEmpty(unselectedSprite))
			{
				unselectedSprite = button.spriteName;
			}
			if (string.IsNullOrEmpty(disabledSprite))
			{
				disabledSprite = button.spriteName;
			}
		}
	}

	private void UpdateImage()
	{
		if (button != null)
		{
			if (isEnabled)
			{
				SetSprite(unselectedSprite);
			}
			else
			{
				SetSprite(disabledSprite);
			}
		}
	}

	private void OnPress(bool pressed)
	{
		// Only a button showing the unselected sprite reacts, so pressing it while it is selected
		// or disabled runs no handlers.
		if (pressed && button.spriteName == unselectedSprite)
		{
			SetSprite(selectedSprite);
			EventDelegate.Execute(onClick);
		}
	}

	private void SetSprite(string sprite)
	{
		// A name missing from the atlas leaves the current sprite as it is.
		if (!(button.atlas == null) && !(button.atlas.GetSprite(sprite) == null))
		{
			button.spriteName = sprite;
			if (isPixelPerfect)
			{
				button.MakePixelPerfect();
			}
		}
	}

	public UISprite button;

	public string selectedSprite;

	public string unselectedSprite;

	public string disabledSprite;

	public bool isPixelPerfect;

	public List<EventDelegate> onClick = new List<EventDelegate>();
}
