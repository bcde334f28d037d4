/*
 * Nickname entry screen that hides the surrounding navigation and popups on entry, checks
 * connectivity and a length of 4 to 20 characters, then hands the text to DerbyNetwork for saving.
 * A flag records whether the device keyboard input is active, so repeated activate or deactivate
 * calls toggle NicknameInput only on a real change, and Update turns it off once the field loses
 * selection.
 */
using UnityEngine;

public class EnterNickname : ScreenBase
{
	public UIInput nicknameInput;

	/// <summary>
	/// Kept in step with NicknameInput by SetInputActive and SetInputInactive; OnEnable resets it
	/// through SetInputInactive.
	/// </summary>
	private bool m_deviceKeyboardShown;

	private void OnEnable()
	{
		SetInputInactive();
	}

	public override void TransitionIn()
	{
		LeftDropDown.Hide();
		RightDropDown.Hide();
		DropDownLeaderboards.Hide();
		CurrencyBar.Hide();
		PopupFactory.CloseAllLabelPopups();
		ScreenManager.HideScreenPersistent("BottomNav");
		base.TransitionIn();
	}

	private void Update()
	{
		// The nicknameInput check skips this when the field is unassigned or destroyed.
		if (m_deviceKeyboardShown && nicknameInput && !nicknameInput.isSelected)
		{
			SetInputInactive();
		}
	}

	public void OnSaveNicknameClicked()
	{
		if (DerbyNetwork.Instance.HasInternetConnection())
		{
			// A 3-character name fails here and a 21-character name fails below, so only 4 to 20
			// characters reach SaveNickname.
			if (nicknameInput.text.Length < 4)
			{
				ModalPopup popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(10011), new Vector2(200f, 200f), PopupButtons.OK);
				popup.GetResult(delegate
				{
					popup.Close();
				});
				return;
			}
			if (nicknameInput.text.Length > 20)
			{
				ModalPopup popup2 = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(10012), new Vector2(200f, 200f), PopupButtons.OK);
				popup2.GetResult(delegate
				{
					popup2.Close();
				});
				return;
			}
			PopupFactory.CreateLabelPopup("Saving nickname...", DerbyNetwork.TIMEOUT_SEC, DatabaseManager.ErrorDb.PostError(10006));
			DerbyNetwork.Instance.UseManualLoginFlow = false;
			DerbyNetwork.Instance.SaveNickname(nicknameInput.text);
		}
		else
		{
			ModalPopup popup3 = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(10000), new Vector2(200f, 200f), PopupButtons.OK);
			popup3.GetResult(delegate
			{
				popup3.Close();
			});
			// When offline, the screen goes back to Account.lastScreen while the error popup is
			// showing.
			ScreenManager.ShowScreen(Account.lastScreen, true);
		}
	}

	public void SetInputActive()
	{
		if (!m_deviceKeyboardShown)
		{
			nicknameInput.gameObject.GetComponent<NicknameInput>().SetInputFieldActive();
			m_deviceKeyboardShown = true;
		}
	}

	public void SetInputInactive()
	{
		if (m_deviceKeyboardShown)
		{
			nicknameInput.gameObject.GetComponent<NicknameInput>().SetInputFieldInactive();
			m_deviceKeyboardShown = false;
		}
	}
}
