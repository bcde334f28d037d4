/*
 * Drives two onboarding tracks, the new-user inventory tutorial and the shorter crossboard track,
 * through one lazily created singleton that keeps no progress of its own. Its state-changing
 * methods write OnboardingState, InventoryTutorialState and CrossboardState on
 * DatabaseManager.ActiveUser, and many persist them with UserDb.SaveList. A typical step moves the
 * state forward and shows a localized popup whose callback advances the UI (arrows, screens or the
 * next step). It then records in lastMessageAction a method that re-shows the same text.
 */
using System;
using ObjectPersistence;
using UnityEngine;

// Following the initial flow and design specs provided by UX to guide our new users through the onboarding experience
// It is also important to note that we will keep a separate state track for crossboarders and our new users

public class OnboardingFlowManager {
  /// <summary>
  /// STATE_7 has the same numeric value as Inventory.TutorialState.FirstGame, so an int cast maps
  /// one to the other; changing that enum value changes this one.
  /// </summary>
  public enum TutorialFlow {
    STATE_7 = (int)Inventory.TutorialState.FirstGame
  }

  /// <summary>
  /// Upgrade_Ghost_Peek_Button likewise shares the numeric value of
  /// Inventory.TutorialState.BattingTutorial.
  /// </summary>
  public enum eTutorialState {
    Upgrade_Ghost_Peek_Button = (int)Inventory.TutorialState.BattingTutorial
  }

  /// <summary>
  /// Created on first read of Instance and then kept in this static field; nothing in this class
  /// resets it.
  /// </summary>
  static OnboardingFlowManager instance;
  /// <summary>
  /// Re-shows the popup for the current step. Replay methods pass no callback, so firing it never
  /// repeats the state changes or navigation of the original popup callback. It is null after
  /// completion.
  /// </summary>
  System.Action lastMessageAction;

  public static OnboardingFlowManager Instance {
    get {
      if (instance == null) {
        instance = new OnboardingFlowManager();
      }

      return instance;
    }
  }

  /// <summary>
  /// Any stage other than Complete counts, including Update during crossboarding and Derby during
  /// the batting tutorial.
  /// </summary>
  public bool IsInTutorialMode {
    get { return (DatabaseManager.ActiveUser.OnboardingState != OnboardingManager.eStage.Complete); }
  }

  /// <summary>
  /// Both conditions must hold. After ForceCompleteTutorial the tutorial state is Complete, yet
  /// IsInState(Complete) returns false because tutorial mode is off.
  /// </summary>
  public bool IsInState(Inventory.TutorialState state) {
    return IsInTutorialMode && (TutorialState == state);
  }

  public Inventory.TutorialState TutorialState {
    get { return DatabaseManager.ActiveUser.InventoryTutorialState; }
  }

  public Inventory.CrossboardState CrossboardState {
    get { return DatabaseManager.ActiveUser.CrossboardState; }
  }

  private void Init() {
  }

  #region Replay last message

  public void FireLastMessage() {
    if (lastMessageAction != null) {
      lastMessageAction();
    }
  }

  #endregion

  #region Crossboard States

  /// <summary>
  /// Sets the stage to Update so IsInTutorialMode turns true, then prepares the crossboard pack.
  /// The welcome popup's callback moves CrossboardState to Pack and shows the pack arrow.
  /// </summary>
  public void InitCrossboarding() {

    DatabaseManager.ActiveUser.OnboardingState = OnboardingManager.eStage.Update;
    DatabaseManager.ActiveUser.CrossboardState = Inventory.CrossboardState.Start;

    DatabaseManager.ActiveUser.CrossboardState = Inventory.CrossboardState.Complete;

    string title = Localization.instance.Get("$Onboard_CrossboardWelcome_Title");
    string message = Localization.instance.Get("$Onboard_CrossboardWelcome_Message");

    RewardManager.Instance.SetCrossboardPack();

    PopupFactory.CreateOnboardingPopup(title, message, () => {
      DatabaseManager.ActiveUser.CrossboardState = Inventory.CrossboardState.Pack;

      MainMenu.Instance.ShowPackArrow();
    });

    this.lastMessageAction = ShowCrossboardWelcome;
  }

  public void ShowCrossboardWelcome() {
    string title = Localization.instance.Get("$Onboard_CrossboardWelcome_Title");
    string message = Localization.instance.Get("$Onboard_CrossboardWelcome_Message");

    PopupFactory.CreateOnboardingPopup(title, message);
  }

  /// <summary>
  /// Advances to PlayerUpgrade and swaps the pack arrow for a PlayerHub notification. The popup
  /// callback shows the equip arrow, and the replay omits that callback.
  /// </summary>
  public void CrossboardPackComplete() {
    DatabaseManager.ActiveUser.CrossboardState = Inventory.CrossboardState.PlayerUpgrade;

    string title = Localization.instance.Get("$Onboard_CrossboardPlayerUpgrade_Title");
    string message = Localization.instance.Get("$Onboard_CrossboardPlayerUpgrade_Message");

    BottomNav.ShowButtonNotification("PlayerHub");

    MainMenu.Instance.HidePackArrow();

    PopupFactory.CreateOnboardingPopup(title, message, () => {
      BottomNav.OnboardShowEquipArrow();
    });

    this.lastMessageAction = ShowCrossboardUpgradeMessage;
  }

  public void ShowCrossboardUpgradeMessage() {
    string title = Localization.instance.Get("$Onboard_CrossboardPlayerUpgrade_Title");
    string message = Localization.instance.Get("$Onboard_CrossboardPlayerUpgrade_Message");

    PopupFactory.CreateOnboardingPopup(title, message);
  }

  /// <summary>
  /// Moves to Multiplayer but leaves lastMessageAction unchanged, so FireLastMessage still shows
  /// the upgrade message.
  /// </summary>
  public void ShowPlayerPreupgradeMessage() {
    DatabaseManager.ActiveUser.CrossboardState = Inventory.CrossboardState.Multiplayer;

    string title = Localization.instance.Get("$Onboard_CrossboardPlayersPreUpgrade_Title");
    string message = Localization.instance.Get("$Onboard_CrossboardPlayersPreUpgrade_Message");

    PopupFactory.CreateOnboardingPopup(title, message);
  }

  /// <summary>
  /// Changes no state itself; the popup callback calls CrossboardComplete.
  /// </summary>
  public void ShowMultiplayerMessage() {
    string title = Localization.instance.Get("$Onboard_CrossboardMultiplayer_Title");
    string message = Localization.instance.Get("$Onboard_CrossboardMultiplayer_Message");

    PopupFactory.CreateOnboardingPopup(title, message, () => {
      CrossboardComplete();
    });
  }

  /// <summary>
  /// Finishes the crossboard track: sends a pack named after PackType.Silver to the inbox, sets all
  /// three states to Complete, clears consumables, drops the replay and saves.
  /// </summary>
  public void CrossboardComplete() {
    string title = Localization.instance.Get("$Onboard_TutCompleteReward_Title");
    string message = Localization.instance.Get("$Onboard_TutCompleteReward_Message");

    // Gift the silver pack
    InboxManager.Instance.AddPackMessage(PackData.PackType.Silver.ToString(), title, message);

    DatabaseManager.ActiveUser.OnboardingState = OnboardingManager.eStage.Complete;
    DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.Complete;
    DatabaseManager.ActiveUser.CrossboardState = Inventory.CrossboardState.Complete;

    DatabaseManager.ActiveUser.ClearConsumables();

    // End it
    this.lastMessageAction = null;
    DatabaseManager.UserDb.SaveList();
  }

  #endregion

  #region Inventory States

  /// <summary>
  /// Restarts the new-user track from Start and marks crossboarding Complete so that state does not
  /// stay in progress. Leftover unopened packs and the preview texture are cleared before the
  /// onboarding pack is set up.
  /// </summary>
  public void InitMainMenuOnboard() {
    DatabaseManager.ActiveUser.OnboardingState = OnboardingManager.eStage.Inventory;
    DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.Start;
    DatabaseManager.ActiveUser.CrossboardState = Inventory.CrossboardState.Complete;

    // Clear any unopened packs
    CardPackManager.Instance.ClearAllUnopenedPacks();

    // Clear out the preview 3D model texture if any, this is needed since 
    // users will be forced through onboarding on first reset...
    PlayerModelOverlay.HidePreviewTexture();

    RewardManager.Instance.SetupOnboardingPack();

    string title = Localization.instance.Get("$Onboard_Welcome_Title");
    string message = Localization.instance.Get("$Onboard_Welcome_Message");

    PopupFactory.CreateOnboardingPopup(title, message, () => {
      DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.Pack;
      MainMenu.Instance.ShowPackArrow();
    });

    // The replay shows the welcome text without the callback, so replaying does not set Pack
    // again.
    this.lastMessageAction = ShowOpenPackMessage;

    DatabaseManager.UserDb.SaveList();
  }

  public void ShowOpenPackMessage() {
    string title = Localization.instance.Get("$Onboard_Welcome_Title");
    string message = Localization.instance.Get("$Onboard_Welcome_Message");

    PopupFactory.CreateOnboardingPopup(title, message);
  }

  /// <summary>
  /// Moves to PlayerSelectable, hides the pack arrow, shows the unlock popup whose callback shows
  /// the equip arrow, and saves.
  /// </summary>
  public void FirstPackComplete() {
    Debug.Log("FirstPackComplete");
    DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.PlayerSelectable;

    string title = Localization.instance.Get("$Onboard_UnlockPlayer_Title");
    string message = Localization.instance.Get("$Onboard_UnlockPlayer_Message");

    MainMenu.Instance.HidePackArrow();

    PopupFactory.CreateOnboardingPopup(title, message, () => {
      BottomNav.OnboardShowEquipArrow();
    });

    this.lastMessageAction = ShowUnlockPlayerMessage;

    DatabaseManager.UserDb.SaveList();
  }

  /// <summary>
  /// Records itself as the replay, so FireLastMessage keeps showing it until another step replaces
  /// it.
  /// </summary>
  public void ShowUnlockPlayerMessage() {
    string title = Localization.instance.Get("$Onboard_UnlockPlayer_Title");
    string message = Localization.instance.Get("$Onboard_UnlockPlayer_Message");

    PopupFactory.CreateOnboardingPopup(title, message);

    this.lastMessageAction = ShowUnlockPlayerMessage;
  }

  /// <summary>
  /// Moves to BatSelectable and opens PlayerHub without a popup, so the replay stays at the
  /// unlock-player message.
  /// </summary>
  public void PlayerSelected() {
    Debug.Log("PlayerSelected");
    DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.BatSelectable;
    ScreenManager.ShowScreen("PlayerHub", false);

    DatabaseManager.UserDb.SaveList();
  }

  /// <summary>
  /// When the method group is assigned to the System.Action lastMessageAction, it binds to this
  /// parameterless overload, so replays show the popup with no callback.
  /// </summary>
  public void ShowBatUpgrade() {
    ShowBatUpgrade(null);
  }

  public void ShowBatUpgrade(Action callback) {
    string title = Localization.instance.Get("$Onboard_LevelUpBat_Title");
    string message = Localization.instance.Get("$Onboard_LevelUpBat_Message");

    PopupFactory.CreateOnboardingPopup(title, message, callback);

    lastMessageAction = ShowBatUpgrade;
  }

  /// <summary>
  /// Moves to BoostSelectable and opens PlayerHub with no popup, keeping the previous replay.
  /// </summary>
  public void EquipmentUpgraded() {
    Debug.Log("EquipmentSelected");
    DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.BoostSelectable;
    ScreenManager.ShowScreen("PlayerHub", false);

    DatabaseManager.UserDb.SaveList();
  }

  public void ShowPurchaseBoost() {
    ShowPurchaseBoost(null);
  }

  public void ShowPurchaseBoost(Action callback) {
    string title = Localization.instance.Get("$Onboard_SelectBoost_Title");
    string message = Localization.instance.Get("$Onboard_SelectBoost_Message");

    PopupFactory.CreateOnboardingPopup(title, message, callback);

    lastMessageAction = ShowPurchaseBoost;
  }

  /// <summary>
  /// Moves to BattingTutorial and saves. The popup callback clears bottom-nav highlights and starts
  /// the batting tutorial, while the replay, ShowFirstGameMessage, only repeats the text.
  /// </summary>
  public void BoostPurchased() {
    Debug.Log("BoostPurchased");
    DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.BattingTutorial;

    string title = Localization.instance.Get("$Onboard_FirstGame_Title");
    string message = Localization.instance.Get("$Onboard_FirstGame_Message");

    PopupFactory.CreateOnboardingPopup(title, message, () => {
      BottomNav.ResetHighlights();
      LoadBattingTutorial();
    });

    this.lastMessageAction = ShowFirstGameMessage;

    DatabaseManager.UserDb.SaveList();
  }

  private void ShowFirstGameMessage() {
    string title = Localization.instance.Get("$Onboard_FirstGame_Title");
    string message = Localization.instance.Get("$Onboard_FirstGame_Message");

    PopupFactory.CreateOnboardingPopup(title, message);
  }

  /// <summary>
  /// The stage is switched to Derby and saved before the scene work begins. This class is not a
  /// MonoBehaviour, so its coroutine runs on ScreenManager.Instance.
  /// </summary>
  public void LoadBattingTutorial() {
    // override the onboarding stage
    DatabaseManager.ActiveUser.OnboardingState = OnboardingManager.eStage.Derby;

    DatabaseManager.UserDb.SaveList();

    GameMode.SetGameMode(eGameMode.Onboarding);
    GameMode.SetPlayMode(ePlayMode.SinglePlayer);

    GameObject.Instantiate(Resources.Load("OnboardingManager"));

    ScreenManager.ShowScreen("LoadingScreen", false);

    ScreenManager.Instance.StartCoroutine(this.TriggerLoadingScreen());
  }

  /// <summary>
  /// Records itself as the replay, so FireLastMessage shows the arcade arrow again as well as the
  /// popup; the popup callback is empty.
  /// </summary>
  public void ShowArcade() {
    MainMenu.Instance.ShowArcadeArrow();

    string title = Localization.instance.Get("$Onboard_Arcade_Title");
    string message = Localization.instance.Get("$Onboard_Arcade_Message");

    PopupFactory.CreateOnboardingPopup(title, message, () => {
    });

    this.lastMessageAction = ShowArcade;
  }

  /// <summary>
  /// Looks up a root-level object named LoadingScreen once per frame and keeps polling while none
  /// is found. It then tells that object's LoadingScreen component that the previous transition-out
  /// is complete.
  /// </summary>
  System.Collections.IEnumerator TriggerLoadingScreen() {
    GameObject go = null;
    do {
      go = GameObject.Find("/LoadingScreen");
      yield return null;
    } while (go == null);
    go.GetComponent<LoadingScreen>().PreviousTransOutComplete();
  }

  /// <summary>
  /// If either account check reports a login, the prompt is skipped and the completion pack is
  /// granted at once. Otherwise the state becomes Account, and the popup callback completes the
  /// tutorial states, saves, grants the pack and opens the Account screen.
  /// </summary>
  public void ShowAccount() {

    // Pre-emptively check if they are already logged in, no prompt
    if (DerbyNetwork.Instance.IsLoggedInToCyveraAccount() || DerbyNetwork.Instance.IsLoggedInToFacebook()) {
      AddOnboardCompletePack();
      return;
    }

    DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.Account; // Prompt for account creation

    string title = Localization.instance.Get("$Onboard_CreateAccount_Title");
    string message = Localization.instance.Get("$Onboard_CreateAccount_Message");

    PopupFactory.CreateOnboardingPopup(title, message, () => {
      DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.Complete; // completed
      DatabaseManager.ActiveUser.OnboardingState = OnboardingManager.eStage.Complete;

      DatabaseManager.ActiveUser.ClearConsumables();
      DatabaseManager.UserDb.SaveList();
      AddOnboardCompletePack();
      ScreenManager.ShowScreen("Account", false);
    });

    this.lastMessageAction = ShowAccountMessage;
  }

  public void ShowAccountMessage() {
    string title = Localization.instance.Get("$Onboard_CreateAccount_Title");
    string message = Localization.instance.Get("$Onboard_CreateAccount_Message");

    PopupFactory.CreateOnboardingPopup(title, message);

    this.lastMessageAction = ShowAccountMessage;
  }

  /// <summary>
  /// Sends the Tutorial Complete pack to the inbox, forces every state to Complete and drops the
  /// replay. The rank_rookie bundle and the market notification are added only when the lookup
  /// returns a bundle. The method ends with a save.
  /// </summary>
  private void AddOnboardCompletePack() {
    string title = Localization.instance.Get("$Onboard_TutCompleteReward_Title");
    string message = Localization.instance.Get("$Onboard_TutCompleteReward_Message");
    string packName = "Tutorial Complete";

    // Add the congratulatory message and reward
    InboxManager.Instance.AddPackMessage(packName, title, message);

    ForceCompleteTutorial();
    this.lastMessageAction = null;

    // New players will get the rookie tier given at the end of tutorial, retroactively
    TunableUnlockableBundle bundle = IAPBundleManager.GetUnlockableBundleByType("rank_rookie");
    if (bundle != null) {
      DatabaseManager.ActiveUser.AddUnlockedBundle(bundle);
      BottomNav.ShowMarketNotification();
    }

    DatabaseManager.UserDb.SaveList();
  }

  /// <summary>
  /// Sets all three states to Complete and clears consumables, but neither saves nor touches
  /// lastMessageAction; callers needing persistence call SaveList themselves.
  /// </summary>
  public void ForceCompleteTutorial() {
    DatabaseManager.ActiveUser.OnboardingState = OnboardingManager.eStage.Complete;
    DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.Complete;
    DatabaseManager.ActiveUser.CrossboardState = Inventory.CrossboardState.Complete;
    DatabaseManager.ActiveUser.ClearConsumables();
  }

  #endregion

  #region Game States
  public void ShowPlayerSelect() {
    ShowPlayerSelect(null);
  }

  /// <summary>
  /// Shows the player-select text with the given callback. The replay goes through the
  /// parameterless overload, so it has no callback.
  /// </summary>
  public void ShowPlayerSelect(Action callback) {
    string title = Localization.instance.Get("$Onboard_PlayerSelect_Title");
    string message = Localization.instance.Get("$Onboard_PlayerSelect_Message");

    PopupFactory.CreateOnboardingPopup(title, message, callback);

    lastMessageAction = ShowPlayerSelect;
  }

  /// <summary>
  /// Only the FirstGame state moves on, to Account. Any other state is left as it is, and nothing
  /// is saved here.
  /// </summary>
  public void GameComplete() {
    if (DatabaseManager.ActiveUser.InventoryTutorialState == Inventory.TutorialState.FirstGame) {
      DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.Account;
    }
  }
  #endregion
}
