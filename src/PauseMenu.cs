/*
 * The in-game pause screen, driven by ScreenBase's transition calls. TransitionIn notes whether
 * tense music was playing, starts the pause loop, ducks audio and pushes the HUD to z 51 after
 * saving its depth. OnShow sets up the quit button, analytics and quality label, then expands the
 * panel. Resuming unpauses at once and collapses the panel; a delayed coroutine restores audio,
 * HUD depth and the Hud screen. Quitting goes through a confirmation popup; a Yes runs
 * QuitToMainMenu, which sets m_goToMainMenu so TransitionOut loads the front end. canClose blocks
 * the back button while a popup is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CYVERA.Analytics;

public class PauseMenu : ScreenBase 
{
	
	public GameObject 	m_Panel;	
	public GameObject 	m_backingPanel;	
	
	private StadiumCamera m_stadiumCamera;
	private Hud	m_hud;

	private AudioManager audioManager;

	[SerializeField]
	private DropDownOptions m_panelOptions;
	
	[SerializeField]
	private UIButton quitButton;
	
	/// <summary>
	/// Set when the tense loop was playing at pause time; it is restarted and cleared after the
	/// collapse.
	/// </summary>
	private bool 		m_tenseMusic;
	
	/// <summary>
	/// Set by QuitToMainMenu just before TransitionOut, which clears it after starting the
	/// front-end load.
	/// </summary>
	private bool 		m_goToMainMenu;
	
	/// <summary>
	/// Written to PlayerPrefs under "OverrideDefaultScreen" before loading the front end.
	/// </summary>
	private string 		m_goToFEScreen = "MainMenu";
	
	/// <summary>
	/// HUD depth before pausing, restored when the panel finishes collapsing.
	/// </summary>
	private float 		m_hudZPosition;
	
	/// <summary>
	/// Cleared by TransitionIn and set only once the collapse coroutine runs. TransitionOutComplete
	/// unpauses only when it is set.
	/// </summary>
	private bool 		m_screenClosing;

	private List<int>	m_toggleStates;

    public GameObject qualityDebugPanel;
    public UIButton qualityDecreaseButton;
    public UIButton qualityIncreaseButton;
    public UILabel qualityLevelLabel;

    /// <summary>
    /// False while a quit confirmation popup is open, so OnBack cannot resume underneath it.
    /// </summary>
    private bool canClose = true;
	protected override void OnShow() 
	{
        base.OnShow();
        canClose = true;
		m_backingPanel.SetActive(true);
		
		m_panelOptions.OnShowOptions();
		
		quitButton.isEnabled = this.ShouldAllowQuit();


        // Arcade is checked first, so arcade pauses report the arcade event whatever the play
        // mode.
        if (GameMode.GetGameMode() == eGameMode.Arcade)
        {
            CYVERA.Analytics.AnalyticsManager.Track(EventNames.PauseMenuArcade, null);
        }
        else if (GameMode.GetPlayMode() == ePlayMode.MultiPlayer)
        {
            CYVERA.Analytics.AnalyticsManager.Track(EventNames.PauseMenuDerbyMP, null);            
        }
        else
        {
            CYVERA.Analytics.AnalyticsManager.Track(EventNames.PauseMenuDerby, null);
        }

        qualityLevelLabel.text = SetRenderQuality.GetDeviceQualityName(SetRenderQuality.currentDeviceQuality);
		
		ExpandPauseMenuPanel();
	}
	
	public override void TransitionIn() 
	{
		m_screenClosing = false;
		
		//get the single audiomanager
		if(audioManager == null)
		{
			// Looked up only once, then reused across later pauses.
			audioManager = FindObjectOfType(typeof(AudioManager)) as AudioManager;
		}	

		
		m_hud = FindObjectOfType(typeof(Hud)) as Hud;	
		
		if(AudioController.IsPlaying("Music_TenseLoop"))
		{
			m_tenseMusic = true;	
		}
		if(!AudioController.IsPlaying("PauseMenu_Loop"))
		{
			AudioController.PlayMusic("PauseMenu_Loop");	
		}
		
		//Duck music and crowd ambience
		if(audioManager != null)
		{
			audioManager.SetAudioDucker(0.0f, 0.35f, 0.8f);
		}
		
		if(m_hud)
		{
			//set hud z depth...
			if(m_hud.gameObject.transform.localPosition.z != 51.0f)
			{
				// The depth is saved only when the HUD is not already at 51, so a repeated
				// TransitionIn keeps the original depth rather than 51.
				m_hudZPosition = m_hud.gameObject.transform.localPosition.z;
			}
			
			m_hud.gameObject.transform.localPosition = new Vector3(m_hud.gameObject.transform.localPosition.x, m_hud.gameObject.transform.localPosition.y, 51.0f);
		}
		
		base.TransitionIn();
	
		
	}
	
	public override void TransitionInComplete()
	{
		base.TransitionInComplete();
	}
	
	public override void TransitionOut() 
	{
		m_backingPanel.SetActive(false);

		if(m_goToMainMenu)
		{
			m_goToMainMenu = false;
			
			//quit back to front end	
			PlayerPrefs.SetString("OverrideDefaultScreen", m_goToFEScreen);
			// Time scale is restored to 1 before the front end loads.
			Time.timeScale = 1.0f;
			ScreenManager.LoadToFrontEnd();
		}
		
		
		
		base.TransitionOut();
	}
	
	public override void TransitionOutComplete()
	{
			
		//if we were just unpaused...
		if(!m_goToMainMenu && m_screenClosing)
		{
			//unpause Game
			GameManagerBase.Unpause();
		}
		
		
		
		base.TransitionOutComplete();
	}
	
	
	
	private bool ShouldAllowQuit()
	{
		// In multiplayer, quitting is allowed only after the game has timed out. Otherwise it
		// needs single player and an onboarding state above 1.
		if( GameMode.GetPlayMode() == ePlayMode.MultiPlayer && MultiplayerManager.Instance.IsGameTimedOut)
		{
			return true;
		}
			
		return (GameMode.GetPlayMode() != ePlayMode.MultiPlayer && (int)(DatabaseManager.ActiveUser.OnboardingState) > 1);	
	}
	
    public void OnPauseMenuQualityLevelDecrease()
    {
        qualityLevelLabel.text = SetRenderQuality.DecreaseQualityLevel();
        m_panelOptions.QualityLevelUpdated();
    }
	
    public void OnPauseMenuQualityLevelIncrease()
    {
        qualityLevelLabel.text = SetRenderQuality.IncreaseQualityLevel();
        m_panelOptions.QualityLevelUpdated();
    }
	
	/// <summary>
	/// StopAllCoroutines ends every coroutine on ScreenManager.Instance, not only tooltips. The two
	/// popup branches cannot both run. The first covers multiplayer and single-player Authentic or
	/// Tutorial, with the message picked in this order: tutorial, Derby onboarding, multiplayer,
	/// default. Any other mode shows nothing.
	/// </summary>
	public void OnQuitClicked()
	{
		{
			// Stop any active tooltips.
			ScreenManager.Instance.StopAllCoroutines();
		}
		
		
		
		if(GameMode.GetPlayMode() == ePlayMode.MultiPlayer || ( GameMode.GetPlayMode() == ePlayMode.SinglePlayer && 
			(GameMode.GetGameMode() == eGameMode.Authentic || GameMode.GetGameMode() == eGameMode.Tutorial) ) )
		{
            string message = Localization.instance.Get("$Pause_Singleplayer_Quit");

            if (GameMode.GetGameMode() == eGameMode.Tutorial)
            {
                message = Localization.instance.Get("$Pause_Tutorial_Quit");
            }
            else if(DatabaseManager.ActiveUser.OnboardingState == OnboardingManager.eStage.Derby)
            {
                message = Localization.instance.Get("$Pause_Onboarding_Quit"); 
            }
            else if (GameMode.GetPlayMode() == ePlayMode.MultiPlayer)
            {
                message = Localization.instance.Get("$Pause_Multiplayer_Quit"); 
            }
            canClose = false;
			ModalPopup popup = PopupFactory.CreateModalPopup(message,"Confirm",new Vector2(200, 200),PopupButtons.YesNo);
			// Whatever the answer, the popup closes and back is re-enabled; only Yes quits.
			popup.GetResult(delegate (PopupResult result)
				{
					popup.Close();
                    canClose = true;
					if(result == PopupResult.Yes)
					{
						QuitToMainMenu();
					}
				});

		}

		//single player arcade... want to allow them to quit, just lose their progress
		if(GameMode.GetPlayMode() == ePlayMode.SinglePlayer && GameMode.GetGameMode() == eGameMode.Arcade)
		{  
            canClose = false;
			ModalPopup popup = PopupFactory.CreateModalPopup("Are you sure you want to quit? Any progress toward objectives in this game will be lost.","Confirm",new Vector2(200, 200),PopupButtons.YesNo);
			popup.GetResult(delegate (PopupResult result)
				{
					popup.Close();
                    canClose = true;
                    if(result == PopupResult.Yes)
					{
						QuitToMainMenu();
					}
				});
		}
		
	}
	
	private void CallBallQuit()
	{
		BallBase ball = FindObjectOfType(typeof(BallBase)) as BallBase;
		ball.Quit();
	}
	
	
	/// <summary>
	/// Order matters: m_goToMainMenu must be set before TransitionOut so it takes the front-end
	/// path. Touch input and HUD pausing are disabled first, and single-game objective progress is
	/// discarded, as the arcade prompt warns.
	/// </summary>
	private void QuitToMainMenu()
	{
		//shut down all audio
		AudioController.StopAll(1.0f);

		
		
		if(audioManager != null)
		{
			audioManager.SetAudioDucker(1.0f, 1.0f, 0.8f);
		}
		
		//turn off the timer's ticking
		Timer timer = FindObjectOfType(typeof(Timer)) as Timer;		
		// A missing Timer is tolerated.
		if(timer != null)
		{
			timer.TimeTicking = false;	
		}		
		
		AudioListenerManager.RevertListener();
		
		OnboardingManager.CompleteOnboardingFlow(true);
		
		m_goToMainMenu = true;

		BallBase.Instance.TouchManager.ScreenTouchable = false;
	
		m_hud.CanPause = false;
		m_hud.StopSync();
		


		TransitionOut();


		if(GameMode.GetGameMode() == eGameMode.HeadToHead)
		{
			MultiplayerManager.Instance.AbortMultiplayer(true);		
		} 

		ObjectPersistence.ObjectivesManager.Instance.ResetSingleGameProgress();

		OnboardingFlowManager.Instance.GameComplete();
	}
	
	public override void OnBack()
	{
		// Back is ignored while a persistent screen is showing or a popup is open. It is marked
		// consumed, and the reset runs as a coroutine on the ScreenManager.
		if(!ScreenManager.IsPersistentScreenShowing && canClose)
		{
			consumedOnBackEvent = true;
			ScreenManager.Instance.StartCoroutine(ResetConsumedBackEvent());
			
			OnResumeClicked();
		}
	}

	/// <summary>
	/// The game unpauses immediately, while the panel collapse animates afterwards.
	/// </summary>
	private void OnResumeClicked()
	{
		
		//unpause Game
		GameManagerBase.Unpause();
		CollapsePauseMenuPanel();
		
	}	
	
	private void OnDebugClicked()
	{
	}
	
	
	public void ExpandPauseMenuPanel (float delay = 0.0f)
	{

		m_Panel.gameObject.SetActive(true);
		// The panel starts flat on Y so the scale tween grows it vertically. "ignoretimescale"
		// lets that tween run while the game is paused.
		m_Panel.transform.localScale = new Vector3(1, 0, 1);
		
		//tween that baby

		iTween.ScaleTo(m_Panel, iTween.Hash( "scale", new Vector3(1, 1, 1), "time", 0.2f, "delay", delay, "easetype", iTween.EaseType.easeOutBack, "ignoretimescale", true ));
        // This fade does not pass "ignoretimescale".
        iTween.FadeTo(m_backingPanel, iTween.Hash("alpha", 1f, "delay", 0.1f, "time", 0.2f));
        
    }
	
	public void CollapsePauseMenuPanel (float delay = 0.0f)
	{
        iTween.FadeTo(m_backingPanel, iTween.Hash("alpha", 0f, "delay", 0.1f, "time", 0.2f));
        
        float collapseTime = 0.2f;
		// With the default delay, the wait is 0.2 + 0 + 0.1 = 0.3 seconds before the cleanup
		// coroutine runs.
		float totalWait = collapseTime + delay;
		
		//tween that baby
		iTween.ScaleTo(m_Panel, iTween.Hash( "scale", new Vector3(1, 0, 1), "time", collapseTime, "delay", delay, "easetype", iTween.EaseType.easeOutBack, "ignoretimescale", true ));
		
		// Delay the buttons disappear so it is visualy appealing.
		StartCoroutine(this.PauseMenuPanelHasBeenCollapsed(totalWait + 0.1f));
	}

	public IEnumerator PauseMenuPanelHasBeenCollapsed(float delay)
	{
			yield return new WaitForSeconds(delay);
	    	m_screenClosing = true;
			ScreenManager.Background.SetVisible(false);
			ScreenManager.ShowScreen("Hud", true);
		
			// We can also set the Volume back up a little when we unpause the game
			if(audioManager != null)
			{ 
				// Restores full volume, mirroring the duck applied in TransitionIn.
				audioManager.SetAudioDucker(1.0f, 1.0f, 0.8f);
			}
		
			// Stop the pause menu music
			AudioController.Stop("PauseMenu_Loop");
		
			// Play the tense music again if were playing it before.
			if(m_tenseMusic)
			{
				// Restarted only if it was playing when the menu opened.
				AudioController.PlayMusic("Music_TenseLoop");
				m_tenseMusic = false;
			}

			if(!AudioController.IsPlaying("Crowd_Bed_Low"))
			{
				AudioController.Play("Crowd_Bed_Low");
			}

			if(m_hud)
			{
				// Puts the HUD back at the depth saved in TransitionIn.
				m_hud.gameObject.transform.localPosition = new Vector3(m_hud.gameObject.transform.localPosition.x, m_hud.gameObject.transform.localPosition.y, m_hudZPosition);
				
				m_hud.ResumeGame();
			}
		
			//and deactivate our Panel...
		


			m_Panel.gameObject.SetActive(false);
			//reset Panel scale...
			m_Panel.transform.localScale = new Vector3(1, 1, 1);
		
	}
	

	
	
}
