/*
 * Handles the help menu's buttons: a tutorial entry enabled only once onboarding is complete, a
 * tutorial launch, a reset of in-game help tips, a two-step data removal request, and links opened
 * in the browser. Each confirmation goes through a modal popup whose result callback does the work
 * and then closes the popup. The data removal path wipes local user data and preferences, opens a
 * prefilled email and then quits the app.
 */
using System;
using System.Collections;
using CYVERA.Analytics;
using UnityEngine;

public class DropDownHelp : MonoBehaviour
{
	private void OnEnable()
	{
		this.m_versionLabel.text = string.Format("CYVERA Home Run Derby", new object[0]);
	}

	public void OnShowHelp()
	{
		if (this.m_TutorialButton.gameObject != null)
		{
			if (DatabaseManager.ActiveUser.OnboardingState != OnboardingManager.eStage.Complete)
			{
				this.m_TutorialButton.isEnabled = false;
			}
			else
			{
				this.m_TutorialButton.isEnabled = true;
			}
		}
	}

	public void OnPlayTutorialClicked()
	{
		ModalPopup popup = PopupFactory.CreateModalPopup("PLAY TUTORIAL\n\nWould you like to play Tutorial Mode to learn the game controls?", "Tutorial", new Vector2(200f, 200f), PopupButtons.YesNo, new object[0]);
		popup.GetResult(delegate(PopupResult result)
		{
			if (result == PopupResult.Yes)
			{
				GameMode.SetPlayMode(ePlayMode.SinglePlayer);
				GameMode.SetGameMode(eGameMode.Tutorial);
				RightDropDown.Hide();
				NavBar.Hide();
				// The coroutine is started on the ScreenManager instance, so it keeps running if
				// this menu object is deactivated, and it is already polling when ShowScreen
				// brings the loading screen up.
				ScreenManager.Instance.StartCoroutine(this.TriggerLoadingScreen());
				ScreenManager.ShowScreen("LoadingScreen", false);
			}
			popup.Close();
		});
	}

	/// <summary>
	/// Polls once per frame for a root object named LoadingScreen, then tells it the previous
	/// transition has finished; it waits at least one frame even if the object already exists.
	/// </summary>
	private IEnumerator TriggerLoadingScreen()
	{
		GameObject go;
		do
		{
			go = GameObject.Find("/LoadingScreen");
			yield return null;
		}
		while (go == null);
		go.GetComponent<LoadingScreen>().PreviousTransOutComplete();
		yield break;
	}

	public void OnResetTipsClicked()
	{
		string message = "RESET HELP TIPS\n\nDo you wish to reset all in-game help tips?";
		ModalPopup popup = PopupFactory.CreateModalPopup(message, "RESET HELP TIPS", new Vector2(400f, 400f), PopupButtons.YesNo, new object[0]);
		popup.GetResult(delegate(PopupResult result)
		{
			if (result == PopupResult.Yes)
			{
				// Every stored tip flag goes back to true, and the list is saved afterwards so the
				// reset persists.
				for (int i = 0; i < DatabaseManager.ActiveUser.ShowTutorial.Count; i++)
				{
					DatabaseManager.ActiveUser.ShowTutorial[i] = true;
				}
				ModalTutorials.ResetTutorialMode();
				DatabaseManager.UserDb.SaveList();
			}
			popup.Close();
		});
	}

	public void OnDataRemovalRequestClicked()
	{
		if (!DerbyNetwork.Instance.IsLoggedInToCyveraAccount() && !DerbyNetwork.Instance.IsLoggedInToFacebook())
		{
			ModalPopup popup = PopupFactory.CreateLocalizedPopup("$ForgetMe_NotLoggedInTitle", "$ForgetMe_NotLoggedIn", PopupButtons.OK);
			popup.GetResult(delegate(PopupResult result)
			{
				popup.Close();
			});
		}
		else
		{
			ModalPopup popup = PopupFactory.CreateLocalizedPopup("$ForgetMe_ConfirmFirstTitle", "$ForgetMe_ConfirmFirst", PopupButtons.OKCancel);
			popup.GetResult(delegate(PopupResult resultOne)
			{
				if (resultOne == PopupResult.OK)
				{
					// The second confirmation appears only after OK on the first, and the first
					// popup is closed as soon as this callback returns.
					ModalPopup confTwo = PopupFactory.CreateLocalizedPopup("$ForgetMe_ConfirmSecondTitle", "$ForgetMe_ConfirmSecond", PopupButtons.OKCancel);
					confTwo.GetResult(delegate(PopupResult resultTwo)
					{
						if (resultTwo == PopupResult.OK)
						{
							AnalyticsManager.Track(EventNames.GDPR_ForgetConfirmSecond, null);
							// The email text reads the network user's IDs, so it is built before
							// Logout and ClearUserData run.
							string forgetText = DropDownHelp.GetForgetMeEmailText();
							DerbyNetwork.Instance.Logout();
							DatabaseManager.ActiveUser.ClearUserData();
							DatabaseManager.UserDb.SaveList();
							PlayerPrefs.DeleteAll();
							DatabaseManager.UserDb.FactoryReset(false);
							// The FactoryReset flag is written after DeleteAll, so it survives the
							// wipe of preferences.
							PlayerPrefs.SetInt("FactoryReset", 1);
							base.StartCoroutine(this.SendEmailAndQuit(forgetText));
						}
						confTwo.Close();
					});
					AnalyticsManager.Track(EventNames.GDPR_ForgetConfirmFirst, null);
				}
				popup.Close();
			});
			AnalyticsManager.Track(EventNames.GDPR_ForgetInitiated, null);
		}
	}

	/// <summary>
	/// Builds a mailto URI from localized strings. EscapeURL encodes spaces as plus signs, which
	/// are swapped for %20 so mail clients show spaces: "Delete my data" becomes
	/// "Delete%20my%20data". ID lines are added only for a positive numeric ID and for non-empty
	/// account and Facebook IDs.
	/// </summary>
	private static string GetForgetMeEmailText()
	{
		string mailto = "mailto:" + Localization.instance.Get("$ForgetMe_EmailToAddress") + "?subject=";
		string subject = string.Format(Localization.instance.Get("$ForgetMe_EmailSubject"), DerbyNetwork.Instance.User.ID);
		string escapedSubject = WWW.EscapeURL(subject).Replace("+", "%20");
		string body = Localization.instance.Get("$ForgetMe_EmailBody");
		if (DerbyNetwork.Instance.User.ID > 0)
		{
			body += string.Format("User ID: {0}\n", DerbyNetwork.Instance.User.ID);
		}
		if (!string.IsNullOrEmpty(DerbyNetwork.Instance.User.OktaId))
		{
			body += string.Format("CYVERA ID: {0}\n", DerbyNetwork.Instance.User.OktaId);
		}
		if (!string.IsNullOrEmpty(DerbyNetwork.Instance.User.FacebookID))
		{
			body += string.Format("FB ID: {0}\n", DerbyNetwork.Instance.User.FacebookID);
		}
		string escapedBody = WWW.EscapeURL(body).Replace("+", "%20");
		return mailto + escapedSubject + "&body=" + escapedBody;
	}

	private IEnumerator SendEmailAndQuit(string emailText)
	{
		// One frame passes before the URL is opened, and a 0.1 second wait follows before
		// Application.Quit.
		yield return null;
		Application.OpenURL(emailText);
		yield return new WaitForSeconds(0.1f);
		Application.Quit();
		yield break;
	}

	public void OnSupportClicked()
	{
		Application.OpenURL("http://support.sportsleague.example/mobile/gamingcs.jsp");
	}

	public void OnTermsClicked()
	{
		Application.OpenURL("http://m.sportsleague.example/help/terms");
	}

	public void OnMobileTermsClicked()
	{
		Application.OpenURL("http://wap.sportsleague.example/fantasy/games-eula/");
	}

	public void OnPrivacyClicked()
	{
		Application.OpenURL("http://m.sportsleague.example/help/privacy");
	}

	public void OnDoNotSellClicked()
	{
		// This link comes from tunable data rather than a fixed string.
		Application.OpenURL(DatabaseManager.TunableDB.TunableData.DoNotSellUrl);
	}

	[SerializeField]
	private UILabel m_versionLabel;

	[SerializeField]
	private UIButton m_TutorialButton;
}
