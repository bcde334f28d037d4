/*
 * Shows and toggles an on/off setting stored as 1 or 0. The label text and an optional UISwitch
 * mirror that state, and toggling calls m_onButtonPressed, then writes the new value into the
 * active user's Settings at m_optionId and saves.
 */
using UnityEngine;

public class DropDownOption : MonoBehaviour
{
	/// <summary>
	/// Any setting other than 1 counts as off; Id selects the Settings entry that later toggles
	/// write to.
	/// </summary>
	public void SetButtonState(int setting, int Id)
	{
		bool isOn = (setting == 1) ? true : false;
		if (isOn)
		{
			this.m_buttonStateLabel.text = this.m_buttonActive;
		}
		else
		{
			this.m_buttonStateLabel.text = this.m_buttonInactive;
		}
		this.m_optionId = Id;
		this.m_currentOptionState = setting;
		if (this.m_button.GetComponent<UISwitch>() != null)
		{
			this.m_button.GetComponent<UISwitch>().isActive = isOn;
		}
	}

	/// <summary>
	/// This overload leaves m_optionId unchanged, so toggles keep writing to the slot set earlier,
	/// or to index 0 if none was set.
	/// </summary>
	public void SetButtonState(bool state)
	{
		if (state)
		{
			this.m_buttonStateLabel.text = this.m_buttonActive;
		}
		else
		{
			this.m_buttonStateLabel.text = this.m_buttonInactive;
		}
		this.m_currentOptionState = (state ? 1 : 0);
		if (this.m_button.GetComponent<UISwitch>() != null)
		{
			this.m_button.GetComponent<UISwitch>().isActive = state;
		}
	}

	public void ToggleButtonState()
	{
		if (this.m_currentOptionState == 1)
		{
			this.m_currentOptionState = 0;
		}
		else
		{
			this.m_currentOptionState = 1;
		}
		bool isOn = (this.m_currentOptionState == 1) ? true : false;
		if (isOn)
		{
			this.m_buttonStateLabel.text = this.m_buttonActive;
		}
		else
		{
			this.m_buttonStateLabel.text = this.m_buttonInactive;
		}
		// The callback is called without a null check, so it has to be assigned before the first
		// toggle.
		this.m_onButtonPressed(isOn);
		DatabaseManager.ActiveUser.Settings[this.m_optionId] = this.m_currentOptionState;
		DatabaseManager.UserDb.SaveList();
	}

	public DropDownOption.OnButtonPressed m_onButtonPressed;

	public GameObject m_button;

	[SerializeField]
	private UILabel m_optionStateLabel;

	[SerializeField]
	private UILabel m_buttonStateLabel;

	[SerializeField]
	private string m_buttonActive;

	[SerializeField]
	private string m_buttonInactive;

	private int m_optionId;

	private int m_currentOptionState;

	public delegate void OnButtonPressed(bool on);
}
