/*
 * Runs the account login screen. A login click either starts a network connect and login behind a
 * connecting popup, or shows an offline error. The popup's callback is handled as a connection
 * timeout: it reports error 10001 and returns to the Account screen. The input methods keep at
 * most one field active while the device keyboard is up, and reset both fields once that field
 * loses focus.
 */
using UnityEngine;
using System.Collections.Generic;
using CYVERA.Analytics;

public class Login : ScreenBase
{
	public UIInput passwordInput;
	public UIInput emailInput;

	private List<string> m_resultIds;

	private static readonly Vector3 EmailStartPos = new Vector3( 0f, 34f, 0f );
	private static readonly Vector3 PasswordStartPos = new Vector3( 0f, -40f, 0f );

	private bool m_deviceKeyboardShown = false;
	private UIInput currentInput;

	public override void TransitionIn()
	{
		CurrencyBar.Hide();
		base.TransitionIn();
        AnalyticsManager.TrackState(StateNames.AccountLogin);
	}

	public override void OnUpdate()
	{
		// Resets only after a field was brought forward and has since lost selection.
		if( m_deviceKeyboardShown && currentInput && !currentInput.isSelected )
		{
			ResetInputPos();
		}
	}

	void OnEnable() {
		ResetInputPos();
	}

	public void OnLoginClicked( )
	{
		m_resultIds = new List<string>();

		if( DerbyNetwork.Instance.HasInternetConnection() )
		{
			AnalyticsManager.Track(EventNames.LoginAttempt, new Dictionary<string, object>
			{
                {EventNames.LoginMethod, FlurryEvents.CYVERAAccount}
		    });
			// The label popup gets DerbyNetwork.TIMEOUT_SEC. Its callback closes all label popups
			// and shows the error popup, which on dismissal logs a timeout failure and returns to
			// Account.
			PopupFactory.CreateLabelPopup( "Connecting to server...", DerbyNetwork.TIMEOUT_SEC, string.Empty, str =>
			{
				PopupFactory.CloseAllLabelPopups();
				var popup = PopupFactory.CreateModalErrorPopup(DatabaseManager.ErrorDb.PostError(10001),
					new Vector2(200, 200), PopupButtons.OK);
				popup.GetResult(result =>
			    {
			        AnalyticsManager.Track(EventNames.LoginAttempt, new Dictionary<string, object>
			        {
			            {EventNames.LoginMethod, EventNames.CYVERAAccount},
			            {EventNames.LoginFailReason, EventNames.ConnectionTimeout}
			        });
			        popup.Close();
			        Account.Show();
			    });
			} );

		    // Connect runs before Login, and Login uses whatever text the fields hold at that
		    // moment.
		    ActivateNetwork();
			DerbyNetwork.Instance.Login( emailInput.text, passwordInput.text );
		}
		else
		{
			// When offline, first-boot users are told a one-time login is required, and everyone
			// else gets a generic network error.
			if(DatabaseManager.ActiveUser.FirstBoot){
				ModalPopup popup = PopupFactory.CreateModalPopup( "Debug Text: Unable to connect to the network. A one time login is required to play CYVERA Home Run Derby", "Error", new Vector2 (200,200), PopupButtons.OK );
				popup.GetResult( result =>{
					popup.Close();
				});
			}
			else{
				ModalPopup popup = PopupFactory.CreateModalPopup( "Unable to connect to the network.", "Error", new Vector2 (200,200), PopupButtons.OK );
				popup.GetResult( result =>{					
					popup.Close();

				});
			}
		}
	}

	void ActivateNetwork()
	{
		DerbyNetwork.Instance.Connect();
	}

	public override void OnBack()
	{
		// Back acts only when no persistent screen is showing; it marks the event consumed and
		// starts ResetConsumedBackEvent on ScreenManager.
		if( !ScreenManager.IsPersistentScreenShowing )
		{
			consumedOnBackEvent = true;
			ScreenManager.Instance.StartCoroutine( ResetConsumedBackEvent() );
			OnBackClicked();
		}
	}

	public void OnBackClicked()
	{
		Account.Show();
	}

	void BringEmailForward()
	{
		// Ignored while a field is already forward, so the first chosen field keeps focus until
		// ResetInputPos runs.
		if( !m_deviceKeyboardShown )
		{
			currentInput = emailInput;
			passwordInput.gameObject.GetComponent<LoginInput>().SetInputFieldInactive();
			emailInput.gameObject.GetComponent<LoginInput>().SetInputFieldActive();
			NGUITools.BringForward( emailInput.gameObject );
			m_deviceKeyboardShown = true;
		}
	}

	void BringPasswordForward()
	{
		if( !m_deviceKeyboardShown )
		{
			currentInput = passwordInput;
			passwordInput.gameObject.GetComponent<LoginInput>().SetInputFieldActive();
			emailInput.gameObject.GetComponent<LoginInput>().SetInputFieldInactive();
			NGUITools.BringForward( passwordInput.gameObject );
			m_deviceKeyboardShown = true;
		}
	}

	public void BringInputForward( string inputName )
	{
		// Any name other than Email or Password is ignored.
		switch( inputName )
		{
		case "Email":
			BringEmailForward();
			break;
			
		case "Password":
			BringPasswordForward();
			break;
		}
	}

	public void ResetInputPos()
	{
        // Password masking is reapplied on every reset, even when no field was forward.
        passwordInput.inputType = UIInput.InputType.Password;
		if( m_deviceKeyboardShown )
		{
			currentInput = null;
			passwordInput.gameObject.GetComponent<LoginInput>().SetInputFieldInactive();
			emailInput.gameObject.GetComponent<LoginInput>().SetInputFieldInactive();
			m_deviceKeyboardShown = false;
		}
	}
}
