/*
 * Drives the first-run batting tutorial. Awake registers a singleton, switches the game to
 * onboarding single-player mode, seeds the user's used consumables and subscribes to game events.
 * LoadToInGameComplete shows the intro over black and StartGame fades it out with crowd audio;
 * WalkUpDone then starts TutorialSequence, which shows HUD prompts and polls flags set by the
 * event handlers (touch, swing, hit, home run, reset) to step through three home runs. It ends
 * with a fade to black and a closing caption, saves the user at the Inventory stage, loads the
 * front end and destroys itself. Static helpers parse stored stages and, after the first derby,
 * mark onboarding complete and show the reward popup through a PlayerPrefs flag.
 */
using System;
using System.Collections;
using UnityEngine;

public class OnboardingManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake; FirstDerby reads a null value here, while in onboarding mode, as the
	/// first derby.
	/// </summary>
	private static OnboardingManager m_instance = null;
	
	#region Nested types
	/// <summary>
	/// Stages stored on the user as OnboardingState; this class moves Derby to Complete and sets
	/// Inventory when the batting tutorial ends, and ParseStage maps stored names onto these
	/// members.
	/// </summary>
	public enum eStage
	{
		NotStarted,
		Start,
		Intro,
		Inventory,
		Update,
		Derby,
		Complete
	}
	#endregion

	private AudioManager audioManager;

	//**************************** for tweening 
	[SerializeField] private GameObject m_contentContainer;
	[SerializeField] private UILabel m_label;
	[SerializeField] private UILabel m_labelIntro;

	private int m_tunableOnboardingPlayerId;

	/// <summary>
	/// Inspector switch polled in Update: setting it runs the startup camera sequence once and then
	/// clears itself.
	/// </summary>
	[SerializeField] private bool m_triggerStartupCamera;
	private StadiumCamera stadiumCamera;
	
	private bool sequenceStarted;

	public static OnboardingManager Instance
	{
		get
		{
			return m_instance;
		}
	}

	/// <summary>
	/// Exposed through GetOnboardingPitchIndex; starts at 0, and TutorialSequence sets it to 2
	/// after the first home run and 6 after the second.
	/// </summary>
	private int m_pitchIndex = 0;
	public int GetOnboardingPitchIndex
	{
		get { return m_pitchIndex; }
	}

	#region statics
	
	/*
	 * Parse the string value into a valid stage value
	 */
	public static OnboardingManager.eStage ParseStage(string value)
	{
		// Null or empty input skips parsing and yields NotStarted.
		if (!string.IsNullOrEmpty(value))
		{
			try
			{
				// Enum.Parse is case-sensitive here and also accepts numeric strings, so "3"
				// becomes Inventory; an unknown name throws and is caught below.
				return (OnboardingManager.eStage) Enum.Parse(typeof(OnboardingManager.eStage), value);
			}
			catch
			{
				Debug.LogError("Error parsing stage.");
			}
		}

		// Reached on empty input or a parse failure, so a bad stored value falls back to
		// NotStarted.
		return OnboardingManager.eStage.NotStarted;
	}
	
	#endregion
	
	#region monobehaviour functions
	private void Start()
	{
		// Keeps the manager alive across scene loads so the tutorial coroutine and event
		// subscriptions survive the move into gameplay; the Destroy in TextFadeOutComplete removes
		// it.
		DontDestroyOnLoad(this.gameObject);
	}
	
	private void Update()
	{
		// One-shot: the flag is cleared before the work so the sequence runs on a single frame.
		if (m_triggerStartupCamera)
		{
			m_triggerStartupCamera = false;
			// Setup places the camera follow object at the first node of the handedness path
			// before the camera is told to follow it.
			Setup();

			GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
			stadiumCamera = mainCamera.GetComponent<StadiumCamera>();
			stadiumCamera.FollowTarget = stadiumCamera.m_cameraFollowObject;
			// The camera tweens onto the follow object Setup just positioned, over the game
			// manager's start tween time.
			StadiumCameraExtensions.StartingCamera(GameManagerBase.Instance.StartCameraTweenTime, stadiumCamera.gameObject, stadiumCamera.m_cameraFollowObject);

			// The batter walk-in runs as a coroutine on this manager, after its own configured
			// delay.
			StartCoroutine(BallBase.Instance.PlayerModel.TriggerWalkInAfterSec(GameManagerBase.Instance.StartCameraPlayerWalkinDelay));
		}
	}
	#endregion
	public void Setup()
	{
		GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
		if (mainCamera != null) // No main cameras exist in the onboarding. Might need to change this. take care of it in other areas.
		{
			Vector3[] path;
			// Left-handed batters use the LH path and others the RH path; only path[0] is used, as
			// the start point for the follow object.
			if (DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed).ShouldBatLeft)
				path = iTweenPath.GetPath("CameraFollowPathLH");
			else
				path = iTweenPath.GetPath("CameraFollowPathRH");

			stadiumCamera = mainCamera.GetComponent<StadiumCamera>();
			stadiumCamera.m_cameraFollowObject.transform.position = path[0];
		}

	}
	#region Static functions
	/*
	 * This method is used to show the onboarding complete popup. The argument will
	 * be called when the popup has been closed.
	 */
	public static void ShowOnboardingPopup(System.Action completeCallback)
	{
		// The key is set by CompleteOnboardingFlow, so the popup and rewards appear after the
		// first derby; deleting the key first keeps them from repeating.
		if (PlayerPrefs.HasKey("OnboardingComplete"))
		{
			PlayerPrefs.DeleteKey("OnboardingComplete");
			string message = Localization.instance.Get("$FirstDerbyComplete");
			ModalPopup popup = PopupFactory.CreateModalPopup(message, "DERBY", new Vector2(400.0f, 400.0f), PopupButtons.OK);
			// The callback runs only once the player dismisses the popup, while the rewards below
			// are granted straight away.
			popup.GetResult((result) =>
				{
					popup.Close();
					if (completeCallback != null)
						completeCallback();
				});

			// Each end reward is added with its count and marked used, then the user list is saved
			// once.
			foreach (ObjectPersistence.User.ConsumableOwned consumable in DatabaseManager.TunableDB.TunableData.Onboarding.EndRewards)
			{
				DatabaseManager.ActiveUser.AddConsumable(consumable.Id, consumable.Count);
				DatabaseManager.ActiveUser.SetConsumableUsed(consumable.Id);
			}
			DatabaseManager.UserDb.SaveList();
		}
		else if (completeCallback != null)
		{
			// Without the flag the callback fires at once, so callers get the same continuation
			// whether or not a popup was shown.
			completeCallback();
		}
	}

	/*
	 * This method is called when the Onboarding flow has been completed. It will update
	 * the players data so that the flow is not done again. Optional argument determines
	 * if the data should be saved right away.
	 */
	public static void CompleteOnboardingFlow(bool save)
	{
		// Only a user at the Derby stage advances; any other stage makes this a no-op, so repeat
		// calls after Complete change nothing.
		if (DatabaseManager.ActiveUser.OnboardingState == OnboardingManager.eStage.Derby)
		{
			// This flag is what ShowOnboardingPopup checks later to grant the end rewards.
			PlayerPrefs.SetInt("OnboardingComplete", 1);
			DatabaseManager.ActiveUser.OnboardingState = OnboardingManager.eStage.Complete;
			DatabaseManager.ActiveUser.FirstBootComplete();
			if (save)
				DatabaseManager.UserDb.SaveList();
		}
	}

	/*
	 * Is this the first time the player is doing derby mode?
	 */
	public static bool FirstDerby()
	{
		// Instance is a Unity object, so the comparison is also true once the manager is
		// destroyed; the result is true when onboarding mode is set but no live tutorial manager
		// exists.
		return  GameMode.GetGameMode() == eGameMode.Onboarding && Instance == null;
	}

	/*
	 * Is the game currently in the onboarding flow?
	 */
	public static bool IsInOnboardingMode()
	{
		return GameMode.GetGameMode() == eGameMode.Onboarding;
	}
	#endregion

	private void Awake() 
	{
		// Each Awake overwrites the singleton with this instance.
		m_instance = this;

		// These static event subscriptions feed the flags polled by TutorialSequence and are
		// removed in OnDestroy; without that removal the destroyed manager would stay subscribed.
		GameEventManager.HitBall += HandleHitBall;
		GameEventManager.HomeRunHit += HandleHomeRunHit;
		GameEventManager.SwingMiss += HandleSwingMiss;
		GameEventManager.ThrowBall += HandlePitchStart;
		GameEventManager.Reset += HandleGameManagerReset;

		// Setting onboarding mode here is what IsInOnboardingMode and FirstDerby observe.
		GameMode.SetGameMode(eGameMode.Onboarding);
		GameMode.SetPlayMode(ePlayMode.SinglePlayer);

		DatabaseManager.ActiveUser.StadiumUsed = ObjectPersistence.User.DEFAULT_STADIUM;

		// A value of -1 means no consumable is configured; the Contains check keeps the id from
		// being added twice.
		int consumable = DatabaseManager.TunableDB.TunableData.Onboarding.ConsumableActive;
		if (consumable != -1 && DatabaseManager.ActiveUser.ConsumablesUsed.Contains(consumable) == false)
		{
			DatabaseManager.ActiveUser.ConsumablesUsed.Add(consumable);
		}

		consumable = DatabaseManager.TunableDB.TunableData.Onboarding.ConsumablePassive;
		if (consumable != -1 && DatabaseManager.ActiveUser.ConsumablesUsed.Contains(consumable) == false)
		{
			DatabaseManager.ActiveUser.ConsumablesUsed.Add(consumable);
		}

		// Looked up once; each audio call below checks for null, so the flow still runs without an
		// AudioManager.
		if (audioManager == null)
			audioManager = FindObjectOfType(typeof(AudioManager)) as AudioManager;
	}

	public void LoadToInGameComplete()
	{
		TouchManager.Instance.PreGameScreen = true;
		// Both labels are attached to the fade overlay so they show over black;
		// IntroFadeOutComplete moves them back under the content container.
		FadeToBlack.Instance.AttachContent(m_label.gameObject);
		FadeToBlack.Instance.AttachContent(m_labelIntro.gameObject);
		FadeToBlack.Show();

		TouchManager.Instance.TurnOffStrikeZone();

		float time = 2.0f;

		sequenceStarted = true;
		// StartGame is called at once, so the black screen starts fading out in the same frame it
		// is shown.
		StartGame ();
	}

	/// <summary>
	/// Fades both labels out over one second after half a second; only the intro label names a
	/// completion method, StartGame, which iTween invokes on this object.
	/// </summary>
	private void StartTextFadeInComplete()
	{
		TextFadeOut(m_label, 1.0f, 0.50f, string.Empty);
		TextFadeOut(m_labelIntro, 1.0f, 0.50f, "StartGame");
	}

	private void StartGame()
	{
		// A two-second linear fade; when it ends IntroFadeOutComplete hides the intro labels.
		FadeToBlack.FadeOut(2.0f, 0.0f, iTween.EaseType.linear, IntroFadeOutComplete);
		TouchManager.Instance.PreGameScreen = false;
		PlayerModel model = FindObjectOfType(typeof(PlayerModel)) as PlayerModel;
		model.PreGameScreenClicked(true);

		if (audioManager != null)
		{
			audioManager.PlaySpeech("Stad_Onboard_Intro");
			// The medium crowd bed stops over six seconds while the low bed and applause fade in
			// over two seconds and cheering over half a second.
			AudioController.Stop("Crowd_Bed_Med", 6.0f);
			AudioController.PlayMusic("GamePlay_Intro");
			// Each Play result is wrapped in a PoolableReference and checked for null before
			// fading in.
			var obj = new PoolableReference<AudioObject>(AudioController.Play("Crowd_Bed_Low"));
			var audioObj = obj.Get();
			if (audioObj != null)
				audioObj.FadeIn(2.0f);

			PoolableReference<AudioObject> audioApplause = new PoolableReference<AudioObject>(AudioController.Play("Crowd_Applause"));
			var applauseModel = audioApplause.Get ();
			if (applauseModel != null)
				applauseModel.FadeIn(2.0f);

			PoolableReference<AudioObject> audioCheering = new PoolableReference<AudioObject>(AudioController.Play("Crowd_Cheer"));
			var cheerModel = audioCheering.Get();
			if (cheerModel != null)
				cheerModel.FadeIn(0.5f);
		}
	}

	private void IntroFadeOutComplete()
	{
		// Reparenting returns the labels from the fade overlay to the content container before
		// hiding them; m_label is reused later for the closing caption.
		m_label.transform.parent = m_contentContainer.transform;
		m_labelIntro.transform.parent = m_contentContainer.transform;
		m_label.cachedGameObject.SetActive (false);
		m_labelIntro.cachedGameObject.SetActive(false);
	}

	public void WalkUpDone()
	{
		TouchManager.Instance.TurnOffStrikeZone();

		// The camera switches to the left field view and stops following any target before the
		// tutorial starts.
		BallBase.Instance.MoveCamera.UpdateCamera((int)MoveCameraController.eViewDirection.LeftField);
		BallBase.Instance.StadiumCamera.SetFollowingTarget(null);

		// turn interactions back on
		TouchManager.Instance.PreGameScreen = false;

		Debug.Log("Walk Up Done");

		StartCoroutine(TutorialSequence());
	}
	/// <summary>
	/// Starts true; TutorialSequence lowers it while prompts play and after each home run until the
	/// next reset, and raises it when the player should face a pitch.
	/// </summary>
	public bool ReadyForPitch
	{
		get { return m_readyForPitch; }
	}

	private bool m_readyForPitch = true;

	/// <summary>
	/// Each step advances only on a flag: touch from TouchManager, swing and hit from the event
	/// handlers, home run from HandleHomeRunHit and reset from HandleGameManagerReset, so the
	/// coroutine waits at a step until its event arrives.
	/// </summary>
	private IEnumerator TutorialSequence()
	{
		Hud hud = ScreenManager.GetLoadedScreen<Hud>("Hud");
		hud.battingTutorialHud.gameObject.SetActive(true);

		m_readyForPitch = false;
		// The game is paused while the welcome text plays and unpaused before the wait for a
		// touch.
		TouchManager.Instance.PauseGame();
		yield return hud.battingTutorialHud.ShowMessageForSeconds(Localization.instance.Get("$BattingTutorial_Welcome"), 2.0f);
		yield return new WaitForSeconds(0.5f);
		hud.battingTutorialHud.ShowMessage(Localization.instance.Get("$BattingTutorial_Touch"));
		yield return new WaitForSeconds(0.25f);
		hud.battingTutorialHud.ShowPressIcon();
		TouchManager.Instance.UnpauseGame();

		// Wait for user to click
		yield return WaitForUserToTouchScreen();

		hud.battingTutorialHud.HideMessage();
		hud.battingTutorialHud.HidePressIcon();
		hud.battingTutorialHud.ShowArrowIcon();
		yield return new WaitForSeconds(0.25f);
		yield return hud.battingTutorialHud.ShowMessageForSeconds(Localization.instance.Get("$BattingTutorial_Drag"), 1.5f);

		// Wait for swing and assume a pitch came
		m_readyForPitch = true;
		hud.battingTutorialHud.ShowMessage(Localization.instance.Get("$BattingTutorial_Release"));
		yield return new WaitForSeconds(0.5f);
		// Cleared just before polling so an earlier swing does not end the wait; the loop exits
		// when the touch lifts or a swing or hit is reported.
		playerHadToHaveSwung = false;
		while (TouchManager.Instance.Touching && !playerHadToHaveSwung)
			yield return null;
		hud.battingTutorialHud.HideMessage();
		hud.battingTutorialHud.HideArrowIcon();
		hud.battingTutorialHud.ShowReleaseIcon();

		// Wait for the player to hit the ball
		while (!m_playerGotHit)
			yield return null;
		// Reached once HandleHitBall sets the hit flag; a reset clears that flag again.
		yield return hud.battingTutorialHud.ShowMessageForSeconds(Localization.instance.Get("$BattingTutorial_Good"), 1.0f);

		// Wait for home run
		yield return WaitForNextHomeRun();
		// After the first home run the pitch index becomes 2, after the second 6, and after the
		// third it stays 6 while the sequence ends.
		m_pitchIndex = 2;
		m_readyForPitch = false; // wait until bat is reset so we set the pitch index correctly

		// Wait for reset
		yield return WaitForNextReset();
		yield return hud.battingTutorialHud.ShowMessageForSeconds(Localization.instance.Get("$BattingTutorial_Excellent"), 1.5f);
		yield return hud.battingTutorialHud.ShowMessageForSeconds(Localization.instance.Get("$BattingTutorial_Pitches"), 2.5f);

		// Do second one
		m_readyForPitch = true;

		// WaitForNextHomeRun clears the flag first, so only a home run reported after this point
		// counts.
		yield return WaitForNextHomeRun();
		m_pitchIndex = 6;
		m_readyForPitch = false; // wait until bat is reset so we set the pitch index correctly

		// Wait for reset
		yield return WaitForNextReset();
		yield return hud.battingTutorialHud.ShowMessageForSeconds(Localization.instance.Get("$BattingTutorial_Nice"), 1.5f);
		yield return hud.battingTutorialHud.ShowMessageForSeconds(Localization.instance.Get("$BattingTutorial_OneMore"), 1.5f);

		// Do final one
		m_readyForPitch = true;

		yield return WaitForNextHomeRun();
		m_readyForPitch = false;

		// Wait for reset
		yield return WaitForNextReset();
		yield return hud.battingTutorialHud.ShowMessageForSeconds(Localization.instance.Get("$BattingTutorial_GreatJob"), 1.5f);
		yield return hud.battingTutorialHud.ShowMessageForSeconds(Localization.instance.Get("$BattingTutorial_Ready"), 1.5f);
		// Exit
		yield return EndOfOpeningIntro();
	}

	private IEnumerator WaitForPitchToStart()
	{
		m_waitForPitch = true;
		while (m_waitForPitch)
			yield return null;
	}
	/// <summary>
	/// Returns on the first frame a touch is active, even if that touch began before the wait.
	/// </summary>
	private IEnumerator WaitForUserToTouchScreen()
	{
		while (!TouchManager.Instance.Touching)
			yield return null;
	}

	/// <summary>
	/// Flags shared between the tutorial coroutines and the game event handlers: the coroutines set
	/// or clear them before polling and the handlers flip them.
	/// </summary>
	private bool m_waitForPitch = false;
	private bool m_waitForReset = false;
	private bool m_homeRun = false;
	private bool m_playerGotHit = false;
	private bool playerHadToHaveSwung = false;

	/// <summary>
	/// Sets the flag and waits until HandleGameManagerReset clears it, so only a reset after this
	/// call is seen.
	/// </summary>
	private IEnumerator WaitForNextReset()
	{
		m_waitForReset = true;
		while (m_waitForReset)
			yield return null;
	}

	private IEnumerator WaitForNextHomeRun()
	{
		m_homeRun = false;
		while (!m_homeRun)
			yield return null;
	}

	/// <summary>
	/// A reset also clears the hit and home run flags, so each round starts without a leftover hit.
	/// </summary>
	private void HandleGameManagerReset()
	{
		Debug.Log("***Reset");
		m_playerGotHit = false;
		m_waitForReset = false;
		m_homeRun = false;
	}

	private void HandlePitchStart()
	{
		m_waitForPitch = false;
	}

	private void HandleHomeRunHit(int hrCount)
	{
		m_homeRun = true;
	}

	private void HandleSwingMiss()
	{
		Debug.Log("***SWING MISS");
		playerHadToHaveSwung = true;
	}

	/// <summary>
	/// A hit counts as a swing too, which ends the release wait in TutorialSequence.
	/// </summary>
	private void HandleHitBall()
	{
		if (BallBase.Instance.HRCount == 2)
		{

		}

		m_playerGotHit = true;
		playerHadToHaveSwung = true;
	}

	private IEnumerator WaitThenCallback(float time, Action callback)
	{
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < startTime + time)
			yield return null;
		callback();
	}

	private IEnumerator EndOfOpeningIntro()
	{
		// After the closing pause, audio is ducked and the screen fades to black over two seconds
		// with an ease-in curve, carrying m_label; EndTextFadeIn then runs.
		yield return new WaitForSeconds(1.5f);
			if (audioManager != null)
			{
				audioManager.SetAudioDucker(0.0f, 0.0f, 0.1f);
			}
			FadeToBlack.FadeIn(2.0f, 0.0f, iTween.EaseType.easeInExpo, EndTextFadeIn, m_label.cachedGameObject);
	}
	private void EndTextFadeIn()
	{
		Hud hud = ScreenManager.GetLoadedScreen<Hud>("Hud");
		// The HUD is turned off so only the closing caption shows over the black screen.
		NGUITools.SetActive(hud.gameObject, false);

		TextFadeIn(m_label, Localization.Localize("$Onboarding_OpeningIntro_Complete"), 2.5f, 0.0f, "EndTextFadeInComplete");
	}

	/// <summary>
	/// Resets the label's scale, position and alpha, then tweens alpha to 1 over one second after
	/// the given delay; the named method on this object is added as a one-shot completion callback.
	/// </summary>
	private void TextFadeIn(UILabel label, string text, float fadeTime, float delay, string onCompleteCallback)
	{
		label.text = text;
		label.gameObject.SetActive(true);
		label.transform.localScale = Vector3.one;
		label.transform.localPosition = Vector3.zero;
		label.alpha = 0.0f;
		TweenAlpha tween = TweenAlpha.Begin(label.gameObject, 1.0f, 1.0f);
		tween.delay = delay;
		EventDelegate del = new EventDelegate(this,onCompleteCallback);
		EventDelegate.Add(tween.onFinished,del,true);
	}

	/// <summary>
	/// The iTween fade ignores time scale, so it still runs while the game is paused.
	/// </summary>
	private void TextFadeOut(UILabel label, float fadeTime, float delay, string onCompleteCallback)
	{
		iTween.FadeTo(label.cachedGameObject, iTween.Hash("alpha", 0.0f, "time", fadeTime, "delay", delay,
			"easetype", iTween.EaseType.linear, "oncomplete", onCompleteCallback, "oncompletetarget", gameObject
			, "ignoretimescale", true));
	}

	/// <summary>
	/// Holds the caption for 1.5 seconds, then fades it out over 1.5 seconds before
	/// TextFadeOutComplete runs.
	/// </summary>
	private void EndTextFadeInComplete()
	{
		iTween.FadeTo(m_label.cachedGameObject, iTween.Hash("alpha", 0.0f, "time", 1.5f, "delay",
			1.5f, "oncomplete", "TextFadeOutComplete", "oncompletetarget", gameObject, "ignoretimescale", true));
	}

	private void TextFadeOutComplete()
	{
		// All audio stops over one second and the ducker is restored to full.
		AudioController.StopAll(1.0f);
		if (audioManager != null)
		{
			audioManager.SetAudioDucker(1.0f, 1.0f, 1.0f);
		}

		// The next stage is saved before loading the front end, which the PlayerPrefs override
		// points at the main menu.
		DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.FirstGame;
		DatabaseManager.ActiveUser.OnboardingState = OnboardingManager.eStage.Inventory;
		DatabaseManager.UserDb.SaveList();
		PlayerPrefs.SetString("OverrideDefaultScreen", "MainMenu");
		ScreenManager.LoadToFrontEnd(false);
		// Destroying the manager triggers OnDestroy, which unsubscribes from the game events and
		// hides the fade.
		Destroy(gameObject);
	}
	
	private void OnDestroy()
	{
		GameEventManager.HitBall -= HandleHitBall;
		GameEventManager.HomeRunHit -= HandleHomeRunHit;
		GameEventManager.SwingMiss -= HandleSwingMiss;
		GameEventManager.ThrowBall -= HandlePitchStart;
		GameEventManager.Reset -= HandleGameManagerReset;
		FadeToBlack.Hide();
		// m_label is destroyed explicitly, wherever it is parented at this point.
		Destroy(m_label.gameObject);
	}
}
