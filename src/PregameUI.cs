/*
 * Runs the pregame screen as a state machine over five child components: stadium list, stadium
 * preview, player select, item select and item preview. Show methods display one component, hide
 * the ones they replace, record the new State and set BackAction, which OnBackButtonClick runs.
 * Static entry points queue a TransitionInAction and open the screen. TransitionIn runs that
 * action once, unless the inventory tutorial is unfinished, in which case an onboarding flow of
 * modal popups takes over. When a boost is in use, ProceedToGame fades out and opens the loading
 * screen, and the proceedingToGame flag makes TransitionOut tear down overlays and later notify
 * the loading screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObjectPersistence;
using System;
using CYVERA.Analytics;

public class PregameUI : ScreenBase
{
    /// <summary>
    /// Which child component is showing. It is None until the first Show call, and None maps to no
    /// component, so the back button does nothing in that state.
    /// </summary>
    private enum State { None, StadiumSelect, StadiumPreview, PlayerSelect, ItemSelect, ItemPreview };

    private const string PREGAME_UI = "PregameUI";
    /// <summary>
    /// Set in OnAwake. Every static entry point goes through it, so calling one before this screen
    /// has awoken throws a NullReferenceException.
    /// </summary>
    private static PregameUI instance = null; 

    [Header("States")]
    [SerializeField] StadiumSelectState   stadiumSelectState;
    [SerializeField] StadiumPreviewState  stadiumPreviewState;
    [SerializeField]    PlayerSelectState     playerSelectState;
    [SerializeField] ItemSelectState      itemSelectState;
    [SerializeField] ItemPreviewState     itemPreviewState;

    [Header("Other")]
    [SerializeField]
    PurchasedAnimation purchasedAnimation;

    /// <summary>
    /// What the back button runs next. Show methods overwrite it, and null turns back off, which
    /// onboarding uses to keep the user on the tutorial path.
    /// </summary>
    System.Action BackAction;
    /// <summary>
    /// One-shot action queued by the static entry points before they open the screen. TransitionIn
    /// runs it in place of the stadium list and then clears it.
    /// </summary>
    System.Action TransitionInAction;

    private State currentState = State.None;

    private Stack<Action> StateChangeBackActions = new Stack<Action>();

    public void ClearBackAction()
    {
        BackAction = null;
    }

    /// <summary>
    /// Set by ProceedToGame and cleared by TransitionOutComplete, or reset at once when no boost is
    /// in use. TransitionOut and TransitionOutComplete only do the game-launch teardown while it is
    /// set.
    /// </summary>
    private bool proceedingToGame;

    /// <summary>
    /// Maps currentState to its component so OnBackButtonClick can ask whether that component is
    /// mid-transition; State.None yields null.
    /// </summary>
    private PregameUIState currentPregameUIState
    {
        get
        {
            if (currentState == State.StadiumSelect)
                return stadiumSelectState;
            else if (currentState == State.StadiumPreview)
                return stadiumPreviewState;
            else if (currentState == State.PlayerSelect)
                return playerSelectState;
            else if (currentState == State.ItemSelect)
                return itemSelectState;
            else if (currentState == State.ItemPreview)
                return itemPreviewState;
            else 
                return null;
        }
    }

    public static PregameUI Instance
    {
        get { return instance; }
    }

    public override void OnAwake()
    {
        instance = this;

        base.OnAwake();
    }

    public override void OnStart()
    {
        base.OnStart();
    }

    /// <summary>
    /// Entry view of the normal flow. Resetting the player select screen state to Normal stops a
    /// multiplayer mode set by GoToMultiPlayerSelect or GoToMultiPlayerEquipmentSelect from
    /// carrying into a later single-player visit.
    /// </summary>
    void ShowScrollingStadiumList()
    {
        instance.playerSelectState.screenState =  PlayerSelectState.ScreenState.Normal;

        stadiumSelectState.BuildState();
        stadiumSelectState.ShowState();
        // Passes true only when the preview was the state on screen, that is, when coming back
        // from it.
        stadiumPreviewState.HideState(currentState == State.StadiumPreview);

        BackAction = GoToMainMenu;
        currentState = State.StadiumSelect;
    }

    void HideAllStates()
    {
        stadiumSelectState.HideState();
        stadiumPreviewState.HideState();
        playerSelectState.HideState();
        itemSelectState.HideState();
        itemPreviewState.HideState();
    }

    /// <summary>
    /// Rebuilds all five components, not only the one on screen.
    /// </summary>
    void RebuildCurrentState()
    {
        stadiumSelectState.Rebuild();
        stadiumPreviewState.Rebuild();
        playerSelectState.Rebuild();
        itemSelectState.Rebuild();
        itemPreviewState.Rebuild();
    }

    /// <summary>
    /// Picks the onboarding step from the stored tutorial state. The bat, boost and first-game
    /// steps re-save that state and show their popup. Any other unfinished state opens player
    /// select and shows the popup for that state.
    /// </summary>
    public void StartOnboardingFlow()
    {
        HideAllStates();

        // DEBUG
        Debug.Log(DatabaseManager.ActiveUser.InventoryTutorialState.ToString());

        CurrencyBar.Show();
        CurrencyBar.Instance.DisableButtonsForOnboarding(false);
        // No back navigation while onboarding.
        BackAction = null;

        if (DatabaseManager.ActiveUser.InventoryTutorialState == Inventory.TutorialState.BatSelectable)
        {
            ShowOnboardingBatSelect();
        }
        else if (DatabaseManager.ActiveUser.InventoryTutorialState == Inventory.TutorialState.BoostSelectable)
        {
            ShowOnboardingBoostSelect();
        }
        else if (DatabaseManager.ActiveUser.InventoryTutorialState == Inventory.TutorialState.FirstGame)
        {
            ShowOnboardingReadyForGame();
        }
        else
        {
            playerSelectState.BuildState();
            playerSelectState.ShowState();
            ShowTutorialPopup(DatabaseManager.ActiveUser.InventoryTutorialState);
        }
    }

    public void ShowOnboardingBatSelect()
    {
        // Writes -1 into the bat slot of EquipmentUsed, then stores the bat step and saves before
        // showing the popup, so StartOnboardingFlow resumes at this step on a later visit.
        DatabaseManager.ActiveUser.EquipmentUsed[(int)EquipmentStore.eEquipmentType.Bat] = -1;

        DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.BatSelectable;
        DatabaseManager.UserDb.SaveList();

        ShowTutorialPopup(DatabaseManager.ActiveUser.InventoryTutorialState);
    }

    public void ShowOnboardingBoostSelect()
    {
        DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.BoostSelectable;
        DatabaseManager.UserDb.SaveList();
        ShowTutorialPopup(DatabaseManager.ActiveUser.InventoryTutorialState);
    }

    public void ShowOnboardingReadyForGame()
    {
        DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.FirstGame;
        DatabaseManager.UserDb.SaveList();
        ShowTutorialPopup(DatabaseManager.ActiveUser.InventoryTutorialState);
    }

    public void ShowStadium(StadiumDBData stadiumData)
    {
        // Opens the preview for one stadium; back returns to the scrolling list.
        stadiumSelectState.HideState(true);
        stadiumPreviewState.SetupPreview(stadiumData);
        stadiumPreviewState.ShowState();

        BackAction = ShowScrollingStadiumList;
        currentState = State.StadiumPreview;
    }

    public void GoBackToStadiumSelected()
    {
        // Back target of player select in the default mode. It returns to the stadium preview,
        // calling SetupPreview without a stadium.
        playerSelectState.HideState(true);
        stadiumPreviewState.SetupPreview();
        stadiumPreviewState.ShowState();

        BackAction = ShowScrollingStadiumList;
        currentState = State.StadiumPreview;
    }

    /* Player Select */

    public void ShowPlayerSelectState()
    {
        // Player select is rebuilt on each visit, and whichever of item select, item preview or
        // stadium preview was on screen is hidden.
        playerSelectState.BuildState();
        playerSelectState.ShowState();

        itemSelectState.HideState(currentState == State.ItemSelect);
        itemPreviewState.HideState(currentState == State.ItemPreview);
        stadiumPreviewState.HideState(currentState == State.StadiumPreview);

        // The back target depends on the mode, checked in this order: none during onboarding, the
        // tournament screen for either multiplayer screen state, the main menu for head-to-head,
        // and otherwise the stadium preview.
        if (DatabaseManager.ActiveUser.InventoryTutorialState != Inventory.TutorialState.Complete)
        {
            BackAction = null;
        }
        else if (playerSelectState.screenState == PlayerSelectState.ScreenState.PlayerSelect)
        {
            BackAction = () =>
            {
                HideAllStates();
                ScreenManager.ShowScreen("TournamentScreen", false);
            };
        }
        else if (playerSelectState.screenState == PlayerSelectState.ScreenState.EquipmentSelect)
        {
            BackAction = () =>
            {
                HideAllStates();
                ScreenManager.ShowScreen("TournamentScreen", false);
            };
        }
        else  if (GameMode.GetGameMode() == eGameMode.HeadToHead)
        {
            BackAction = GoToMainMenu;
        }
        else
        {
            BackAction = GoBackToStadiumSelected;
        }

        currentState = State.PlayerSelect;
    }

    /* Item Preview State */

    public void ShowPlayerPreviewState(Player player)
    {
        // Uses the item preview component to show a player card. Back returns to player select,
        // not to item select.
        itemPreviewState.ShowPlayerCard(player);
        playerSelectState.HideState(true);

        BackAction = ShowPlayerSelectState;
        currentState = State.ItemPreview;
    }

    /* Item Select State */

    public void ShowItemSelectState(EquipmentStore.eEquipmentType equipmentType)
    {
        // Equipment overload: lists the items of one category. Both overloads point back at player
        // select.
        itemSelectState.ShowItemsInCategory(equipmentType);
        itemSelectState.ShowState();
        playerSelectState.HideState(true);

        BackAction = ShowPlayerSelectState;
        currentState = State.ItemSelect;
    }

    public void ShowItemSelectState(ConsumableStore.eType consumableType)
    {
        // Consumable overload, used by onboarding with the Passive type for the boost step.
        itemSelectState.ShowConsumables(consumableType);
        itemSelectState.ShowState();
        playerSelectState.HideState(true);

        BackAction = ShowPlayerSelectState;
        currentState = State.ItemSelect;
    }

    public void GoBackToItemSelectState()
    {
        // Back target of the item preview. It re-shows item select as it was left, without listing
        // a category again.
        itemPreviewState.HideState();
        itemSelectState.ShowState();

        BackAction = ShowPlayerSelectState;
        currentState = State.ItemSelect;
    }

    /* Item Preview */

    public void ShowItemPreviewState(IEquipment equipment)
    {
        // Item card preview. Back returns to item select rather than to player select.
        itemPreviewState.ShowItemCard(equipment);
        itemPreviewState.ShowState();
        itemSelectState.HideState(true);

        BackAction = GoBackToItemSelectState;
        currentState = State.ItemPreview;
    }

    public bool IsProceeding { get { return proceedingToGame; } }

    public void ProceedToGame()
    {
        // The launch only goes ahead when the active user has a boost in use. Otherwise the flag
        // is reset and the pregame passive selection opens instead. The play button is disabled in
        // both branches.
        proceedingToGame = true;
        playerSelectState.DisablePlayButton();

        if (DatabaseManager.ActiveUser.IsUsingAnyBoost == true)
        {
            StartCoroutine(ProceedToGameRoutine());
            AnalyticsManager.LogGameStart();
        }
        else
        {
            proceedingToGame = false;
            ItemSelect.ShowPregamePassiveSelect();
        }
    }

    IEnumerator ProceedToGameRoutine()
    {
        // Opens the loading screen only after the wait, so the switch happens once the fade has
        // had time to run. LogGameStart is called from ProceedToGame right after this routine
        // starts, not after the wait.
        FadeToBlack.FadeIn(0.5f, 0.1f);

        yield return new WaitForSeconds(0.6f);   // Wait for fade

        ScreenManager.ShowScreen("LoadingScreen", false);
    }

    #region implemented abstract members of ScreenBase

    public override void TransitionIn()
    {
        Debug.Log("PregameUI: TransitionIn");

        // Hides every component first so only the chosen entry view shows. The priority is
        // unfinished onboarding, then a queued TransitionInAction, then the stadium list.
        base.TransitionIn();
        HideAllStates();

        // If onboarding, show onboarding state
        if (DatabaseManager.ActiveUser.InventoryTutorialState != Inventory.TutorialState.Complete)
        {
            StartOnboardingFlow();
        }
        // If zooming into a stadium, do NOT show normal start menu
        else if (TransitionInAction != null)
        {
            TransitionInAction();
        }
        // Else show normal start menu
        else
        {
            ShowScrollingStadiumList();
        }
        // Cleared in every branch, so a queued action is dropped rather than kept when onboarding
        // took precedence.
        TransitionInAction = null;

        CurrencyBar.Show();
        NavBar.Hide();

        // Cancels a TransitionOutComplete still pending from a TransitionOut less than a second
        // earlier, so re-entering the screen does not run the completion step late.
        CancelInvoke("TransitionOutComplete");
    }

    public override void TransitionInComplete()
    {
        Debug.Log("PregameUI: TransitionInComplete");
    }

    public override void OnBack()
    {
        Debug.Log("PregameUI: OnBack");
    }

    protected override void OnShow()
    {
        Debug.Log("PregameUI: OnShow");

        PlayerModelOverlay.HidePreviewTexture();

        ScreenManager.HideScreenPersistent("BottomNav");
        base.OnShow();
    }

    public override void TransitionOut()
    {
        Debug.Log("PregameUI: TransitionOut");

        // When leaving for a game, hides the currency bar, nav bar and player model overlay and
        // destroys the model before the base transition.
        if (proceedingToGame)
        {
            PlayerModelOverlay.Hide();
            CurrencyBar.Hide();
            NavBar.Hide();
            PlayerModelOverlay.DestroyModel();
        }

        base.TransitionOut();
        // TransitionOutComplete runs after a fixed one-second delay, not on an event; TransitionIn
        // cancels it if the screen comes back first.
        Invoke("TransitionOutComplete", 1.0f);
    }

    public override void TransitionOutComplete()
    {
        base.TransitionOutComplete();

        // Clears the flag before starting the wait, so a second completion does not start another
        // poll. The coroutine runs on the ScreenManager's object, so its lifetime is tied to that
        // object rather than to this screen.
        if(proceedingToGame)
        {
            proceedingToGame = false;
            ScreenManager.Instance.StartCoroutine(TriggerLoadingScreen());
        }
    }

    IEnumerator TriggerLoadingScreen()
    {
        // Checks once per frame for a root object named LoadingScreen. Once it exists, tells its
        // LoadingScreen component that the previous screen finished transitioning out. The loop
        // continues for as long as no such object appears.
        GameObject go = null;
        do
        {
            go = GameObject.Find("/LoadingScreen");
            yield return null;
        } while (go == null);
        go.GetComponent<LoadingScreen>().PreviousTransOutComplete();
    }

    #endregion

    public static void GoToPlayerSelect()
    {
        // Queues what TransitionIn should show, then opens this screen. The queued action only
        // runs if onboarding is complete.
        instance.TransitionInAction = instance.ShowPlayerSelectState;
        NavBar.Hide();
        ScreenManager.ShowScreen(PREGAME_UI, false);
    }

    public static void GoDirectlyToStadium(int stadiumId)
    {
        StadiumDBData stadiumData = DatabaseManager.StadiumDB.GetStadiumById(stadiumId);

        // The stadium is looked up now and captured in the delegate, so the lookup happens before
        // the screen opens.
        instance.TransitionInAction = delegate () { instance.ShowStadium(stadiumData); };
        ScreenManager.ShowScreen(PREGAME_UI, false);
    }

    public static void HandleUserDataRefresh()
    {
        instance.GoToMainMenu();
    }

    // Game entry points
    public static void GoToMultiPlayerSelect()
    {
        // Sets the screen state before queuing ShowPlayerSelectState, which reads it to choose the
        // tournament-screen back action.
        instance.playerSelectState.screenState = PlayerSelectState.ScreenState.PlayerSelect;
        instance.TransitionInAction = instance.ShowPlayerSelectState;
        NavBar.Hide();
        ScreenManager.ShowScreen(PREGAME_UI, false);
    }

    public static void GoToMultiPlayerEquipmentSelect()
    {
        instance.playerSelectState.screenState = PlayerSelectState.ScreenState.EquipmentSelect;
        instance.TransitionInAction = instance.ShowPlayerSelectState;
        NavBar.Hide();
        ScreenManager.ShowScreen(PREGAME_UI, false);
    }

    public static void ShowPurchasedAnimation(Action onCompleteCallback = null)
    {
        instance.purchasedAnimation.ShowAnimation(onCompleteCallback);
    }

    private void GoToMainMenu()
    {
        // Clears back, hides all components and opens the main menu. HandleUserDataRefresh also
        // comes here.
        BackAction = null;
        HideAllStates();
        ScreenManager.ShowScreen("MainMenu", false);
    }

    public void OnBackButtonClick()
    {
        // Back is ignored when no action is set, when no state is recorded (State.None), or while
        // the current component is transitioning, which stops a quick second tap from skipping a
        // step.
        if(BackAction != null && currentPregameUIState != null && !currentPregameUIState.IsTransitioning)
        {
            BackAction();
        }
    }

    private void ShowTutorialPopup(Inventory.TutorialState state)
    {
        // Shows the onboarding popup for a tutorial state. For the bat, boost and first-game steps
        // it also opens the matching view, with back disabled for the item steps. The OK handler
        // advances the tutorial.
        string text = string.Empty;

        switch (state)
        {
            case Inventory.TutorialState.Start:
                text = Localization.instance.Get("$InventoryTutorial_Start");
                // Fills the placeholder of the localized text with the reward amount; for example,
                // a reward of 100 turns {0} into 100.
                text = string.Format(text, DatabaseManager.TunableDB.TunableData.Onboarding.FirstTimeReward);
                break;
            case Inventory.TutorialState.StartReturningUser:
                text = Localization.instance.Get("$InventoryTutorial_StartReturning");
                text = string.Format(text, DatabaseManager.TunableDB.TunableData.Onboarding.FormerPlayerReward);
                break;


            case Inventory.TutorialState.PlayerSelectable:
                text = Localization.instance.Get("$InventoryTutorial_PlayerSelectable");

                break;

            case Inventory.TutorialState.BatSelectable:
                text = Localization.instance.Get("$InventoryTutorial_BatSelectable");

                HideAllStates();
                ShowItemSelectState(EquipmentStore.eEquipmentType.Bat);
                BackAction = null;
                break;

            case Inventory.TutorialState.BoostSelectable:
                text = Localization.instance.Get("$InventoryTutorial_BoostSelectable");

                HideAllStates();
                ShowItemSelectState(ConsumableStore.eType.Passive);
                BackAction = null;
                break;

            case Inventory.TutorialState.FirstGame:
                text = Localization.instance.Get("$InventoryTutorial_FirstGame");

                ShowPlayerSelectState();
                break;
        }

        // Only the local copy changes. A start state is treated as PlayerSelectable for the
        // first-game check below, while the stored state is handled inside the callback.
        if ( state.IsStartState() )
        {
            state = Inventory.TutorialState.PlayerSelectable;
        }

        ModalPopup popup = PopupFactory.CreateModalPopup(text, PopupButtons.OK);
        popup.GetResult( ( result ) => 
        {
            popup.Close();

            // Reads the stored state at the moment OK is pressed, not the parameter. From a start
            // state it grants the returning-user or first-time reward, advances to
            // PlayerSelectable, saves and shows the next popup, so the start popup chains straight
            // into the player-select one.
            if ( DatabaseManager.ActiveUser.InventoryTutorialState.IsStartState() )
            {
                if(DatabaseManager.ActiveUser.InventoryTutorialState == Inventory.TutorialState.StartReturningUser )
                    DatabaseManager.ActiveUser.SeltaLor += DatabaseManager.TunableDB.TunableData.Onboarding.FormerPlayerReward;
                else
                    DatabaseManager.ActiveUser.SeltaLor += DatabaseManager.TunableDB.TunableData.Onboarding.FirstTimeReward;

                DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.PlayerSelectable;

                DatabaseManager.UserDb.SaveList();
                ShowTutorialPopup(DatabaseManager.ActiveUser.InventoryTutorialState);
            }
            else if ( DatabaseManager.ActiveUser.InventoryTutorialState == Inventory.TutorialState.BoostSelectable)
            {
                // At the boost step, credits the user with the cost of the consumable with this
                // id, in that consumable's currency. No save happens here.
                IConsumable passiveReplicant = DatabaseManager.ConsumableDb.GetConsumable(12);
                if (passiveReplicant.CostType == Currency.Type.Coins)
                {
                    DatabaseManager.ActiveUser.Coins += passiveReplicant.Cost;
                }
                else
                {
                    DatabaseManager.ActiveUser.SeltaLor += passiveReplicant.Cost;
                }
            }

            // Before the first game, looks for owned gear that sits in an unequipped-looking slot
            // and, if there is any, shows a second popup about equipping it. For example, a cleat
            // slot of -1 with two cleats owned sets the flag.
            if (state == Inventory.TutorialState.FirstGame)
            {
                bool hasExistingGear = false;
                int gearId = DatabaseManager.ActiveUser.EquipmentUsed[(int)EquipmentStore.eEquipmentType.Bat];
                if (gearId == 0 && DatabaseManager.ActiveUser.BatsOwned.Count > 1)
                {
                    hasExistingGear = true;
                }

                gearId = DatabaseManager.ActiveUser.EquipmentUsed[(int)EquipmentStore.eEquipmentType.Cleat];
                if (gearId == -1 && DatabaseManager.ActiveUser.CleatsOwned.Count > 0)
                {
                    hasExistingGear = true;
                }

                gearId = DatabaseManager.ActiveUser.EquipmentUsed[(int)EquipmentStore.eEquipmentType.Glove];
                if (gearId == -1 && DatabaseManager.ActiveUser.GlovesOwned.Count > 0)
                {
                    hasExistingGear = true;
                }

                if (hasExistingGear)
                {
                    ModalPopup equipPopup = PopupFactory.CreateModalPopup(Localization.Localize("$InventoryTutorial_EquipExistingGear"), PopupButtons.OK);
                    equipPopup.GetResult(equipResult =>
                    {
                        equipPopup.Close();
                    });
                }
            }
        });
    }
}
