/*
 * A tab that shows its activeState or inactiveState child to match IsActive. On the OnClick
 * message it raises OnTabClicked unless a UIButton on it is disabled. With no UIButton, clicks
 * always pass and SetEnabledState does nothing.
 */
using System;
using UnityEngine;

public class TabButton : MonoBehaviour
{
	public event Action<TabButton> OnTabClicked;

	[SerializeField] private GameObject activeState;
	[SerializeField] private GameObject inactiveState;

	public bool IsActive { get; private set; }

	public void SetActiveState(bool active)
	{
		IsActive = active;
		activeState.SetActive(active);
		inactiveState.SetActive(!active);
	}

	public void SetEnabledState(bool enabled)
	{
		UIButton button = GetComponent<UIButton>();
		if (button != null)
			button.isEnabled = enabled;
	}

	public void OnClick()
	{
		UIButton button = GetComponent<UIButton>();
		if (button != null && !button.isEnabled)
			return;
		if (OnTabClicked != null)
			OnTabClicked(this);
	}
}
