/*
 * Drives the splash screen from loading to the first real screen. Start spins the loading wheel,
 * hides the logo and fades it in after a delay, and asks for data-use consent until it has been
 * accepted. ReadyToAdvance waits for the CMS to finish and then for the player model; after that,
 * ActivateButtons either shows the onboarding buttons or advances straight away. OnAdvanceClicked
 * picks the onboarding or regular flow from the user's onboarding stage. ClearData wipes local
 * storage and quits.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using ContentManagementSystem;


public class SplashScreenContent : MonoBehaviour
{

	public LoadingWheel		m_loadingWheel;
    public UITexture		m_players;
    public UITexture		m_derbyLogo;
    public GameObject		m_advanceBtn;

    public UIWidget         onboardButtons;
    public UILabel          tutorialButtonText;

    [SerializeField]
    GameObject              m_clearDataBtn;
	
    void Start() 
    {
        m_loadingWheel.StartWheel();

		Utilities.FadeOutImmediately(m_derbyLogo.gameObject);

		if( m_players != null )
		{
        	// Stretches and anchors the players texture to the scene's "BGTexture" object.
        	m_players.GetComponent<UIStretch>().container = GameObject.Find("BGTexture");
			m_players.GetComponent<UIAnchor>().container = GameObject.Find("BGTexture");
		}

        onboardButtons.gameObject.SetActive(false);
        StartCoroutine(FadeInLogoRoutine());

        // Only an OK result stores 1; any other result stores 0, so the agreement is asked for
        // again on the next launch.
        if (PlayerPrefs.GetInt("DataUseAgreement", 0) != 1)
            PopupFactory.CreateDataUseAgreementPopup().ShowPopup(result => PlayerPrefs.SetInt("DataUseAgreement", result == PopupResult.OK ? 1 : 0));
    }

    IEnumerator FadeInLogoRoutine()
	{
		yield return new WaitForSeconds(1.25f);
		Utilities.FadeIn(m_derbyLogo.gameObject);
	}

    public void ShowScreen()
	{
		gameObject.SetActive(true);
	}

    public void ReadyToAdvance()
    {
		// If the CMS is still loading, LoadPlayer is deferred until the CMS completion callback
		// fires.
		if(CMS.Instance.IsComplete)
		{
			LoadPlayer();
		}
		else
		{
			CMS.Instance.CMSCompleteCallback += LoadPlayer;
		}
    }

	private void LoadPlayer()
	{
		// Unsubscribing first makes this run once per subscription; removing a handler that was
		// never added, as happens on the direct call, does nothing.
		CMS.Instance.CMSCompleteCallback -= LoadPlayer;
		PlayerModelOverlay.UpdatePlayer();

		// Uses the same wait pattern: ActivateButtons runs now, or when the player model finishes
		// loading.
		if(PlayerModelOverlay.GetModel().IsLoadingPlayer)
		{
			PlayerModelOverlay.GetModel().CMSLoadCompleteCallback += ActivateButtons;

		}
		else
		{
			ActivateButtons(null);
		}
	}

	private void ActivateButtons(ObjectPersistence.Player player)
	{
		Debug.Log("ActivateButtons called");
        PlayerModelOverlay.GetModel().CMSLoadCompleteCallback -= ActivateButtons;
		m_loadingWheel.gameObject.SetActive(false);

		if(DatabaseManager.ActiveUser.OnboardingState != OnboardingManager.eStage.Complete)
        {
            ShowOnboardButtons();
        }
        else
        {
            OnAdvanceClicked();
        }

		AchievementsManager.Instance.AllowNotifications = true;
	}

    void ShowOnboardButtons()
    {
        if(DatabaseManager.ActiveUser.OnboardingState != OnboardingManager.eStage.Start)
        {
            // A stage past Start means the tutorial was already begun, so the button offers to
            // resume it.
            tutorialButtonText.text = "RESUME TUTORIAL";
        }
        onboardButtons.gameObject.SetActive(true);
    }

    public void SignInClicked()
    {
        ScreenManager.ShowScreen( "Account", false );
        gameObject.SetActive(false);
    }
	
	public void OnAdvanceClicked()
	{
        if( DatabaseManager.ActiveUser.OnboardingState != OnboardingManager.eStage.Complete )
        {
            // A user who is not on first boot but is still at the Start stage gets
            // ResetForDerby2014, and an unstarted inventory tutorial is switched to its
            // returning-user start.
            if( DatabaseManager.ActiveUser.FirstBoot == false && DatabaseManager.ActiveUser.OnboardingState == OnboardingManager.eStage.Start )
            {
                DatabaseManager.Instance.ResetForDerby2014();

                if( DatabaseManager.ActiveUser.InventoryTutorialState == Inventory.TutorialState.Start )
                    DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.StartReturningUser;
            }

            // The Update stage bypasses onboarding even though it is not Complete.
            if(DatabaseManager.ActiveUser.OnboardingState == OnboardingManager.eStage.Update)
            {
                RegularFlow();
            }
            else
            {
                OnboardingFlow();
            }
        }
        else
        {
            RegularFlow();
        }
	}

    void OnboardingFlow()
    {
        // Leaving Start moves the user to the Inventory stage and saves it, so that stage opens
        // the main menu; any later stage loads the OnboardingManager prefab and goes in game.
        if(DatabaseManager.ActiveUser.OnboardingState == OnboardingManager.eStage.Start)
        {
            DatabaseManager.ActiveUser.OnboardingState = OnboardingManager.eStage.Inventory;
            DatabaseManager.UserDb.SaveList();
        }

        if(DatabaseManager.ActiveUser.OnboardingState == OnboardingManager.eStage.Inventory)
        {
            ScreenManager.ShowScreen( "MainMenu", false );
        }
        else
        {
            Instantiate(Resources.Load("OnboardingManager") );
            ToInGame();
        }
        ScreenManager.DoneWithSplashScreen();
    }

    void RegularFlow()
    {
        DatabaseManager.AllowUpdates = true;

        // don't allow an error here to keep them from the rest of the app
        // it's strictly to update anything they might have done while offline
        if(DerbyNetwork.Instance.HasInternetConnection()
        && DatabaseManager.ActiveUser.UserHasLoggedIn)
        {
            StartCoroutine(DerbyNetwork.Instance.SilentLoginCoroutine(true));
        }

        ScreenManager.ShowScreen( "MainMenu", false );
        ScreenManager.DoneWithSplashScreen();
    }

    void ToInGame()
    {
		ScreenManager.ShowScreen( "LoadingScreen", false );

        // The coroutine runs on ScreenManager.Instance, so it is bound to that object rather than
        // to this splash screen.
        ScreenManager.Instance.StartCoroutine(TriggerLoadingScreen());
    }

   IEnumerator TriggerLoadingScreen()
   {
       GameObject go = null;
       // Polls once per frame until a root object named LoadingScreen exists.
       while (go == null)
       {
           go = GameObject.Find("/LoadingScreen");
           yield return null;
       }

       go.GetComponent<LoadingScreen>().PreviousTransOutComplete();
   }

    public void ClearData()
    {
        CachingUtility.ClearCache();
        // Deletes every file and, recursively, every subdirectory under the persistent data path,
        // then quits the application.
        if (Directory.Exists(Application.persistentDataPath))
        {
            string[] files = Directory.GetFiles(Application.persistentDataPath);
            for (int i = 0; i < files.Length; i++)
            {
                File.Delete(files[i]);
            }
            string[] dirs = Directory.GetDirectories(Application.persistentDataPath);
            for (int i = 0; i < dirs.Length; i++)
            {
                Directory.Delete(dirs[i], true);
            }
        }
        Application.Quit();
    }
}
