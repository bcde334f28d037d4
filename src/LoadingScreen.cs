/*
 * Moves the game from menus into gameplay. PreviousTransOutComplete picks the screen to show after
 * loading, then starts LoadMainScene on the ScreenManager instance. LoadMainScene unloads unused
 * assets, loads the gameplay screen group and the stadium, adds MainScene and applies the
 * stadium's lighting and fog. It then enables the mode object, evaluates consumables, sets up
 * camera, audio and analytics, can deduct a ticket, and routes to the chosen screen. The two fade
 * callbacks show Hud or RoundResults once the fade finishes.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using CYVERA.Analytics;
using ObjectPersistence;

public class LoadingScreen : ScreenBase
{
	public override void OnAwake()
	{
		// Keeps the loading screen alive across the scene loads it triggers.
		DontDestroyOnLoad(gameObject);
	}

	protected override void OnShow()
	{
		ScreenManager.LoadingScreenContent.PopulateContent();
	}

	public override void TransitionIn()
	{
		ScreenManager.ShowLoadingScreen(true);
		AudioController.Stop("MainMenu_Loop", 0.5f);
		// Destroys the menu player model, if one exists, before gameplay loads.
		if (PlayerModelOverlay.PlayerModel != null)
		{
			PlayerModelOverlay.DestroyModel();
		}
		base.TransitionIn();
	}

	public override void TransitionOut()
	{
		ScreenManager.Background.SetVisible(false);
		ScreenManager.ShowLoadingScreen(false);

        // In Onboarding mode, the onboarding manager is told that loading finished when the
        // overlay goes away.
        if (GameMode.GetGameMode() == eGameMode.Onboarding)
        {
            OnboardingManager.Instance.LoadToInGameComplete();
        }

		base.TransitionOut();
	}

	public override void TransitionOutComplete()
	{
		base.TransitionOutComplete();
	}

	// Notification that the previous screen has transitioned out
	public void PreviousTransOutComplete()
	{
		Debug.Log("LoadingScreen, PreviousTransOutComplete called");
		string destScreen = "RoundResults";

		bool isSinglePlayer = (GameMode.GetPlayMode() == ePlayMode.SinglePlayer);
		eGameMode eMode = GameMode.GetGameMode();

		// Multiplayer and single-player Arcade start at Hud, and other single-player modes start
		// at RoundResults. Tutorial and Onboarding then force Hud, while Authentic or Arcade
		// switch to their modal tutorial if its ShowTutorial flag is set. For example,
		// single-player Authentic with the flag cleared stays RoundResults, and multiplayer Arcade
		// with the flag set becomes ModalTutorialArcade.
		if (!isSinglePlayer)
		{
			destScreen = "Hud";
		}
		else
		{
			if (eMode == eGameMode.Arcade)
			{
				destScreen = "Hud";
			}
		}        

        if(eMode == eGameMode.Tutorial || eMode == eGameMode.Onboarding)
        {
            destScreen = "Hud";
        }
		else if(eMode == eGameMode.Authentic)
        {
            if (DatabaseManager.ActiveUser.ShowTutorial[(int)UserStore.eTutorialType.HittingAuthentic])
            {
                destScreen = "ModalTutorialAuthentic";
            }
        }
		else if (eMode == eGameMode.Arcade)
        {
            if (DatabaseManager.ActiveUser.ShowTutorial[(int)UserStore.eTutorialType.HittingArcade])
			{
                destScreen = "ModalTutorialArcade";
            }
        }

        DatabaseManager.AllowUpdates = false;
		StatsTracker.Instance.Reset();
		// Runs on ScreenManager's instance, while the nested steps inside it use this screen's own
		// StartCoroutine.
		ScreenManager.Instance.StartCoroutine(LoadMainScene(destScreen));
    }

	IEnumerator LoadMainScene(string destScreen)
	{
		Debug.Log("LoadingScreen, LoadMainScene called, destScreen: " + destScreen);

		// wait for screens to complete transistioning out
		yield return null;
		// Each step is awaited in order, and the gameplay screen group replaces the loaded screens
		// before the stadium loads.
		yield return Resources.UnloadUnusedAssets();
		AchievementsManager.Instance.Init();
		yield return StartCoroutine(CurrencyBar.Instance.UpdatePlayerStats());
		yield return StartCoroutine(
			ScreenManager.LoadScreenGroupAsync("GameplayScreenGroup", ScreenManager.LoadMode.Replace));

		LightmapSettings.lightmapsMode = LightmapsMode.CombinedDirectional;

		int stadiumId = DatabaseManager.ActiveUser.StadiumUsed;
		if (GameMode.GetGameMode() == eGameMode.Tutorial)
		{
			// Tutorial always uses the default stadium, but the consumable checks below still pass
			// the user's own StadiumUsed.
			stadiumId = User.DEFAULT_STADIUM;
		}

		ScreenManager.LoadingScreenContent.StartLoadingProgress(stadiumId);
		yield return StartCoroutine(DatabaseManager.StadiumDB.LoadStadium(stadiumId));

		//Coroutine For CleanUp and wait until finished before proceeding
		yield return null;
		yield return Resources.UnloadUnusedAssets();

        AsyncOperation loadSceneMainAsync = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MainScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
		yield return loadSceneMainAsync;

		// Stadium lighting and fog are applied only after MainScene has finished loading
		// additively.
		StadiumDBData stadiumData = DatabaseManager.StadiumDB.GetStadiumById(stadiumId);
		RenderSettings.ambientLight = stadiumData.AmbientLightColor;
		RenderSettings.fog = true;
		RenderSettings.fogColor = stadiumData.FogColor;
		RenderSettings.fogMode = stadiumData.FogMode;
		RenderSettings.fogDensity = stadiumData.FogDensity;

		string path = GameMode.GetGameMode() == eGameMode.Arcade ? "/GameModes" : "/GameModes";
		var modeHolder = GameObject.Find(path).GetComponent<GetGameObjectForMode>().GameObjectForMode();
		modeHolder.SetActive(true);

		yield return null;
		// An empty consumable list clears UsedConsumables. Otherwise each id is looked up, unknown
		// ids are skipped, and only Active consumables are evaluated, for achievements and, when
		// an arcade objectives manager exists, for arcade objectives.
		if(DatabaseManager.ActiveUser.ConsumablesUsed.Count == 0)
		{
			ArcadeObjectivesManager.Instance.UsedConsumables = false;
		}

		else
		{
			foreach( int ticketId in DatabaseManager.ActiveUser.ConsumablesUsed )
			{
				IConsumable consumable = DatabaseManager.ConsumableDb.GetConsumable( ticketId );
				if( consumable == null )
				{
					continue;
				}

				if( consumable.Type == ConsumableStore.eType.Active )
				{
					AchievementsManager.Instance.EvaluateConsumableUsed( ticketId );

					if(ArcadeObjectivesManager.Instance != null)
					{
						ArcadeObjectivesManager.Instance.EvaluateConsumableUsed(ticketId, DatabaseManager.ActiveUser.StadiumUsed);
					}
				}
			}
		}        

		//setup the start camera for this mode
		GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
		// Expects an object tagged MainCamera with a MoveCamera component once MainScene has
		// loaded.
		MoveCamera moveCam = mainCamera.GetComponent<MoveCamera>();
		moveCam.InitCameras();

		AudioManager audioManager = (AudioManager)FindObjectOfType(typeof(AudioManager));
		// The audio manager is optional: ducking and intro speech are skipped when none is found.
		if (audioManager != null)
		{
			audioManager.SetAudioDucker(1f, 1f, .9f);
		}

		if (GameMode.GetGameMode() == eGameMode.Onboarding)
		{
			OnboardingManager.Instance.Setup();
            var crowd_BedLoopLowPoolable = new PoolableReference<AudioObject>(AudioController.Play("Crowd_Bed_Med"));
            var crowd_BedLoopLowHappy = crowd_BedLoopLowPoolable.Get();
            if (crowd_BedLoopLowHappy != null)
                crowd_BedLoopLowHappy.FadeIn(4f);
            AnalyticsManager.TrackState(StateNames.GameSceneOnboarding);
		}
		else
		{
			// Start the music
			AudioController.PlayMusic("GamePlay_Intro");

			// Crowd ambience
			var crowd_BedLoopLowPoolable = new PoolableReference<AudioObject>(AudioController.Play("Crowd_Bed_Low"));
			var crowd_BedLoopLow = crowd_BedLoopLowPoolable.Get();
			if (crowd_BedLoopLow != null)
				crowd_BedLoopLow.FadeIn(1f);

			// Transition applause sound
			var crowd_CheerMedPoolable = new PoolableReference<AudioObject>(AudioController.Play("Crowd_Applause"));
			var appauseSound = crowd_CheerMedPoolable.Get();
			if (appauseSound != null)
				appauseSound.FadeIn(2f);
            var loadEventParams = new Dictionary<string, object>
            {
                { EventNames.GameModeEvent, GameMode.GetGameMode().ToString()}
            };
            AnalyticsManager.TrackState(StateNames.GameScene, loadEventParams);
        }

		// Play intro speaking
		if (GameMode.GetGameMode() == eGameMode.Authentic && audioManager != null)
		{
			if (GameMode.GetPlayMode() == ePlayMode.MultiPlayer)
			{
				// NOTE: Round number starts 1-3
				audioManager.PlayIntroSpeechSequence(CYVERA.Network.MultiplayerBlackboard.ActiveGame.CurrentRoundNumber - 1);
			}
			else if (GameManagerBase.Instance.UsesAuthenticAI)
			{
				// NOTE: Round Index starts at 0-2
				audioManager.PlayIntroSpeechSequence(AuthenticAI.Instance.CurrentRoundIndex);
			}
		}

		AchievementsManager.Instance.EvaluateGameStarted();

	    // For single-player Authentic, a ticket is deducted and the user list saved at once,
	    // except while onboarding is at the Derby stage; for example, 5 tickets become 4.
	    if (GameMode.GetPlayMode() == ePlayMode.SinglePlayer && 
            GameMode.GetGameMode() == eGameMode.Authentic && 
            DatabaseManager.ActiveUser.OnboardingState != OnboardingManager.eStage.Derby)
	    {
	        DatabaseManager.ActiveUser.Tickets--;
            DatabaseManager.UserDb.SaveList();
	    }

        if (destScreen.Equals("ModalTutorialControls"))
		{
			//gets the tutorial for control screen, goes to HUD afer confiration
			ScreenManager.GetLoadedScreen("LoadingScreen").Hide();
			ModalTutorials.Show(UserStore.eTutorialType.Controls);
		}
		else if (destScreen.Equals("ModalTutorialArcade"))
		{
			ModalTutorials.Show(UserStore.eTutorialType.HittingArcade);
			ScreenManager.GetLoadedScreen("LoadingScreen").Hide();
		}
		else if (destScreen.Equals("ModalTutorialAuthentic"))
		{
			ScreenManager.GetLoadedScreen("LoadingScreen").Hide();
			ModalTutorials.Show(UserStore.eTutorialType.HittingAuthentic);
		}
		else if (destScreen.Equals("Hud") && GameMode.GetGameMode() != eGameMode.Onboarding)
		{
			FadeToBlack.FadeIn(.5f, 0, iTween.EaseType.easeInExpo, FadeInToArcadeComplete);
		}
		else if (destScreen.Equals("RoundResults"))
		{
			FadeToBlack.FadeIn(.5f, 0, iTween.EaseType.easeInExpo, FadeInToDerbyComplete);
		}
		else
		{
			// Reached by Hud in Onboarding mode, which is shown without a fade.
			ScreenManager.ShowScreen(destScreen);
		}

	}

	public void FadeInToArcadeComplete()
	{
		ScreenManager.ShowScreen("Hud");
	}

	public void FadeInToDerbyComplete()
	{
		ScreenManager.ShowScreen("RoundResults");
	}
}
