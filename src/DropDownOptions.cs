/*
 * Options drop-down that wires three toggles to control style, music volume and effects volume. It
 * shows each toggle's state from the active user's stored settings, together with the device's
 * render-quality name.
 */
using UnityEngine;

public class DropDownOptions : MonoBehaviour
{
	[SerializeField]
	private DropDownOption m_optionControls;

	[SerializeField]
	private DropDownOption m_optionMusic;

	[SerializeField]
	private DropDownOption m_optionSFX;

	[SerializeField]
	private UILabel m_qualityLabel;

	public void OnShowOptions()
	{
		// The handlers are assigned, not added, so each show replaces the previous ones. "On"
		// selects control style B and volume 1, and "off" selects style A and volume 0.
		m_optionControls.m_onButtonPressed = (bool on) => InputMechanicManager.Instance.SetControlStyle(on ? InputMechanicManager.ControlStyle.B : InputMechanicManager.ControlStyle.A);
		m_optionMusic.m_onButtonPressed = (bool on) => AudioController.SetCategoryVolume("USER_MUSIC", on ? 1 : 0);
		m_optionSFX.m_onButtonPressed = (bool on) => AudioController.SetCategoryVolume("USER_SFX", on ? 1 : 0);

		SetState(m_optionControls, Options.eSettings.Controls);
		SetState(m_optionMusic, Options.eSettings.Music);
		SetState(m_optionSFX, Options.eSettings.SFX);
		QualityLevelUpdated();
	}

	public void QualityLevelUpdated()
	{
		m_qualityLabel.text = SetRenderQuality.GetDeviceQualityName();
	}

	private void SetState(DropDownOption option, Options.eSettings setting)
	{
		// The stored settings are indexed by the enum's integer value, and the same index is
		// passed to the button.
		option.SetButtonState(DatabaseManager.ActiveUser.Settings[(int)setting], (int)setting);
	}
}
