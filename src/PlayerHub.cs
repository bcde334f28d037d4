/*
 * Equipment hub screen that shows the user's selected player, bat, glove, cleats, uniform, pants
 * and two boost slots, and adds up power and contact across the player and the equipped gear. When
 * shown, it either fills each card from the active user's database record or, at the
 * PlayerSelectable tutorial step, blanks the cards out. Every click handler first goes through
 * TutorialCheck, which during onboarding lets only the button the current step expects through.
 * The handler then opens the matching selection screen, and for the player and shard-backed items
 * it clears that type's notifications.
 */
using DG.Tweening;
using ObjectPersistence;
using UnityEngine;

public class PlayerHub : ScreenBase
{
    //--------------------------------------------------------------------------------------------------------
    // Internal Definitions

    enum ButtonType
    {
        /// <summary>
        /// Identifies which hub control was pressed, so TutorialCheck can gate it and
        /// ShowButtonArrows can highlight it.
        /// </summary>
        Player,
        Bat,
        Cleat,
        Glove,
        Passive,
        Active,
        Jersey,
        Pants,
        Arms,
    }

    //--------------------------------------------------------------------------------------------------------
    // Public Member Variables

    [SerializeField] private PlayerButtonCard playerButton;

    /// <summary>
    /// Equipment cards either show the equipped item or an empty slot for their equipment type, and
    /// they carry the shard notification badge refreshed by UpdateNotifications.
    /// </summary>
    [SerializeField] private EquipmentCard batCard;
    [SerializeField] private EquipmentCard gloveCard;
    [SerializeField] private EquipmentCard cleatCard;

    [SerializeField] private JerseyCard jerseyCard;
    [SerializeField] private PantToggle pantsButton;

    /// <summary>
    /// Both boost slots use the same card type; the second argument of SetConsumableData is true
    /// for the passive card and false for the active one.
    /// </summary>
    [SerializeField] private BoostCard activeBoostCard;
    [SerializeField] private BoostCard passiveBoostCard;

    [Header("Total Stats")]
    [SerializeField] private UILabel totalPowerLabel;
    /// <summary>
    /// Written only by ShowCurrentPlayerData (summed totals) and SetupTutorialMode (zeros).
    /// </summary>
    [SerializeField] private UILabel totalContactLabel;

    /// <summary>
    /// Arrow objects that point at a control during onboarding; they are hidden each time the
    /// screen is shown and turned on one at a time per tutorial step.
    /// </summary>
    [Header("Onboarding")]
    [SerializeField] private GameObject onboardArrows;
    [SerializeField] private GameObject playerArrows;
    [SerializeField] private GameObject batArrows;
    [SerializeField] private GameObject boostArrows;

    //--------------------------------------------------------------------------------------------------------
    // Member Variables

    private Player activePlayer;

    //--------------------------------------------------------------------------------------------------------
    // Private/Protected Methods
    private void ShowCurrentPlayerData()
    {
        //find the player used
        activePlayer = DatabaseManager.PlayerDb.GetPlayer(
            DatabaseManager.ActiveUser.PlayerUsed);

        // activePlayer was just looked up from the user's PlayerUsed id; power and contact start
        // from that player's own shard values, and each equipped item's values are added on top.
        playerButton.SetPlayerData(activePlayer);
        int power = ShardManager.Instance.GetPlayerPower(activePlayer.Id);
        int contact = ShardManager.Instance.GetPlayerContact(activePlayer.Id);

        // A bat index of zero or more counts as equipped, while the glove and cleat checks below
        // need a value above zero; any other value shows the empty slot for that type and adds
        // nothing to the totals.
        if (DatabaseManager.ActiveUser.ActiveBat >= 0)
        {
            IEquipment bat = DatabaseManager.EquipmentDb.GetBat(
            DatabaseManager.ActiveUser.ActiveBat);

            batCard.SetEquipmentData(bat);

            // For example, a player with power 40 and a bat adding 12 ends at 52 when no glove or
            // cleats are equipped.
            power += ShardManager.Instance.GetEquipmentPower(bat);
            contact += ShardManager.Instance.GetEquipmentContact(bat);
        }
        else
        {
            batCard.SetEmpty(EquipmentStore.eEquipmentType.Bat);
        }

        if (DatabaseManager.ActiveUser.ActiveGlove > 0)
        {
            IEquipment glove = DatabaseManager.EquipmentDb.GetGlove(
            DatabaseManager.ActiveUser.ActiveGlove);

            gloveCard.SetEquipmentData(glove);

            power += ShardManager.Instance.GetEquipmentPower(glove);
            contact += ShardManager.Instance.GetEquipmentContact(glove);
        }
        else
        {
            gloveCard.SetEmpty(EquipmentStore.eEquipmentType.Glove);
        }

        if (DatabaseManager.ActiveUser.ActiveCleat > 0)
        {
            IEquipment cleat = DatabaseManager.EquipmentDb.GetCleat(
            DatabaseManager.ActiveUser.ActiveCleat);

            cleatCard.SetEquipmentData(cleat);

            power += ShardManager.Instance.GetEquipmentPower(cleat);
            contact += ShardManager.Instance.GetEquipmentContact(cleat);
        }
        else
        {
            cleatCard.SetEmpty(EquipmentStore.eEquipmentType.Cleat);
        }

        // A null uniform shows an empty jersey card, while the pants style is applied in either
        // case.
        if (DatabaseManager.ActiveUser.GetActiveUniform() != null)
        {
            jerseyCard.SetUniformData(DatabaseManager.ActiveUser.GetActiveUniform(), true);
        }
        else
        {
            jerseyCard.SetEmpty();
        }

        pantsButton.SetPantStyle(DatabaseManager.ActiveUser.GetActivePantStyle(), true);

        passiveBoostCard.SetConsumableData(DatabaseManager.ActiveUser.PassiveConsumableUsed, true, true);
        activeBoostCard.SetConsumableData(DatabaseManager.ActiveUser.ActiveConsumableUsed, false, true);

        UpdateNotifications();

        // The totals are written only after all three equipment blocks, so they include every
        // equipped item.
        totalPowerLabel.text = power.ToString();
        totalContactLabel.text = contact.ToString();

        // Uniform rendering runs last, for the player looked up at the start of this method.
        UniformRenderer.RenderUniformsForPlayer(activePlayer);
    }

    private void UpdateNotifications()
    {
        // Only the player card and the three equipment cards get badges here; the jersey, pants
        // and boost cards are not refreshed.
        playerButton.UpdateTypeNotification(ShardData.ShardType.Player);
        batCard.UpdateTypeNotification(ShardData.ShardType.Bat);
        gloveCard.UpdateTypeNotification(ShardData.ShardType.Glove);
        cleatCard.UpdateTypeNotification(ShardData.ShardType.Cleat);
    }

    private void SetupTutorialMode()
    {
        // Used at the PlayerSelectable tutorial step: every card shows empty, both boost slots get
        // null, and the totals read zero. The jersey and pants cards keep whatever they showed
        // before.
        playerButton.SetEmpty();
        batCard.SetEmpty(EquipmentStore.eEquipmentType.Bat);
        gloveCard.SetEmpty(EquipmentStore.eEquipmentType.Glove);
        cleatCard.SetEmpty(EquipmentStore.eEquipmentType.Cleat);

        passiveBoostCard.SetConsumableData(null, true, false);
        activeBoostCard.SetConsumableData(null, false, false);

        totalPowerLabel.text = "0";
        totalContactLabel.text = "0";

        UpdateNotifications();
    }

    //--------------------------------------------------------------------------------------------------------
    // BUTTON CLICKS
    public void OnPlayerButtonClick(Player player)
    {
        // Reached through the playerButton event subscribed in OnAwake; the player argument is not
        // used, and the select screen is opened instead.
        if (TutorialCheck(ButtonType.Player))
        {
            ScreenManager.ShowScreen("PlayerSelect", false);
            // Notifications are cleared only when the press gets past TutorialCheck.
            ShardManager.Instance.ClearNotifications(ShardData.ShardType.Player);
        }
    }

    public void OnBatButtonClick()
    {
        if (TutorialCheck(ButtonType.Bat))
        {
            ItemSelect.ShowBats();
            ShardManager.Instance.ClearNotifications(ShardData.ShardType.Bat);
        }
    }

    public void OnGloveButtonClick()
    {
        if (TutorialCheck(ButtonType.Glove))
        {
            ItemSelect.ShowGloves();
            ShardManager.Instance.ClearNotifications(ShardData.ShardType.Glove);
        }
    }

    public void OnCleatButtonClick()
    {
        if (TutorialCheck(ButtonType.Cleat))
        {
            ItemSelect.ShowCleats();
            ShardManager.Instance.ClearNotifications(ShardData.ShardType.Cleat);
        }
    }

    public void OnActivesButtonClick()
    {
        if (TutorialCheck(ButtonType.Active))
        {
            // Active boosts open only once ActiveConsumablesUnlocked is set; otherwise a modal
            // popup is shown whose localized message has the unlock level from tunable data
            // formatted into it.
            if (DatabaseManager.ActiveUser.ActiveConsumablesUnlocked)
            {
                ItemSelect.ShowActives();
            }
            else
            {
                string title = Localization.instance.Get("$ActiveBoostUnlockMessageTitle");
                string message = string.Format(Localization.instance.Get("$ActiveBoostUnlockMessage"),
                                                    DatabaseManager.TunableDB.TunableData.Levels.ActiveBoostUnlock);

                var popup = PopupFactory.CreateModalPopup(message, title, PopupButtons.OK);
                // Any result closes the popup, and nothing else is done with it.
                popup.GetResult(result =>
                {
                    popup.Close();
                });
            }

        }
    }

    public void OnPassivesButtonClick()
    {
        if (TutorialCheck(ButtonType.Passive))
        {
            // No notifications are cleared for passives, and the same holds for pants below.
            ItemSelect.ShowPassives();
        }
    }

    public void OnJerseyButtonClick()
    {
        if (TutorialCheck(ButtonType.Jersey))
        {
            ItemSelect.ShowUniform();
            ShardManager.Instance.ClearNotifications(ShardData.ShardType.Uniform);
        }
    }

    public void OnPantsButtonClick()
    {
        if (TutorialCheck(ButtonType.Pants))
        {
            ItemSelect.ShowPants();
        }
    }
    
    //--------------------------------------------------------------------------------------------------------
    // TUTORIAL ONLY
    private bool TutorialCheck(ButtonType button)
    {
        // Outside tutorial mode every button passes. In the three selectable steps only the
        // matching button (Player, Bat or Passive) passes, and in any other tutorial state all
        // buttons pass.
        if (OnboardingFlowManager.Instance.IsInTutorialMode)
        {
            Inventory.TutorialState tutorialState = OnboardingFlowManager.Instance.TutorialState;

            bool canPerformAction = true;

            // For example, in BatSelectable a Glove press skips the first test, fails the second,
            // and the method returns false.
            if (tutorialState == Inventory.TutorialState.PlayerSelectable &&
                button != ButtonType.Player)
            {
                canPerformAction = false;
            }
            else if (tutorialState == Inventory.TutorialState.BatSelectable &&
                     button != ButtonType.Bat)
            {
                canPerformAction = false;
            }
            else if (tutorialState == Inventory.TutorialState.BoostSelectable &&
                     button != ButtonType.Passive)
            {
                canPerformAction = false;
            }

            if (!canPerformAction)
            {
                // A blocked press replays the onboarding flow's last message, and returning false
                // makes the caller do nothing.
                OnboardingFlowManager.Instance.FireLastMessage();
                return false;
            }
        }

        return true;
    }

    private void ShowButtonArrows(ButtonType button)
    {
        // Only Player, Bat and Passive have arrows; other button types change nothing. This method
        // only turns arrows on, and HideOnboardingArrows turns them off.
        if (button == ButtonType.Player)
        {
            NGUITools.SetActive(playerArrows, true);
        }
        else if (button == ButtonType.Bat)
        {
            NGUITools.SetActive(batArrows, true);
        }
        else if (button == ButtonType.Passive)
        {
            NGUITools.SetActive(boostArrows, true);
        }
    }

    public void HideOnboardingArrows()
    {
        NGUITools.SetActive(playerArrows, false);
        NGUITools.SetActive(batArrows, false);
        NGUITools.SetActive(boostArrows, false);
    }

    //--------------------------------------------------------------------------------------------------------
    // Event Handlers

    public override void OnAwake()
    {
        base.OnAwake();

        // Subscribed once on awake, so each click on the player card routes to
        // OnPlayerButtonClick.
        playerButton.OnButtonClick += OnPlayerButtonClick;
    }

    protected override void OnShow()
    {
        base.OnShow();

        // Arrows left over from an earlier tutorial step are cleared before the screen decides
        // what to show.
        HideOnboardingArrows();

        // At the PlayerSelectable step the placeholder layout is used and the player model preview
        // is skipped entirely.
        if (OnboardingFlowManager.Instance.IsInTutorialMode && OnboardingFlowManager.Instance.TutorialState == Inventory.TutorialState.PlayerSelectable)
        {
            SetupTutorialMode();
        }
        else
        {
            ShowCurrentPlayerData();

            PlayerModelOverlay.ShowPlayer(
                DatabaseManager.ActiveUser.PlayerUsed,
                PlayerModelOverlay.FadeInPreviewTexture);

            // A player with ShouldBatLeft is placed at LeftFirstPerson, and every other player at
            // RightFirstPerson.
            PlayerModelOverlay.Show(
                DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed).ShouldBatLeft
                    ? PlayerModelOverlay.Position.LeftFirstPerson
                    : PlayerModelOverlay.Position.RightFirstPerson);

            PlayerModelOverlay.MovePanelToPosition(PlayerModelOverlay.ModelPreview.PLAYER_HUB_CENTER);
        }

        CYVERA.Analytics.AnalyticsManager.TrackState(CYVERA.Analytics.StateNames.EquipHub, null);
    }

    public override void TransitionIn()
    {
        base.TransitionIn();
    }

    public override void TransitionInComplete()
    {
        base.TransitionInComplete();

        // Tutorial prompts start only after the transition in finishes; each step opens its
        // onboarding dialog, and the callback then shows the arrow for that step's target button.
        if (OnboardingFlowManager.Instance.IsInTutorialMode)
        {
            if (OnboardingFlowManager.Instance.TutorialState == Inventory.TutorialState.PlayerSelectable)
            {
                OnboardingFlowManager.Instance.ShowPlayerSelect(() => { ShowButtonArrows(ButtonType.Player); });
            }
            else if (OnboardingFlowManager.Instance.TutorialState == Inventory.TutorialState.BatSelectable)
            {
                // In the bat step the callback also reruns ShowCurrentPlayerData, so the cards and
                // totals are rebuilt after the prompt.
                OnboardingFlowManager.Instance.ShowBatUpgrade(() =>
                {
                    ShowButtonArrows(ButtonType.Bat);
                    ShowCurrentPlayerData();
                });
                // The bat arrow is also turned on here right away, without waiting for the
                // callback.
                NGUITools.SetActive(batArrows, true);
            }
            else if (OnboardingFlowManager.Instance.TutorialState == Inventory.TutorialState.BoostSelectable)
            {
                OnboardingFlowManager.Instance.ShowPurchaseBoost(() => { ShowButtonArrows(ButtonType.Passive); });
            }
            else if (OnboardingFlowManager.Instance.CrossboardState == Inventory.CrossboardState.PlayerUpgrade)
            {
                // The crossboard state is checked only when none of the three tutorial steps
                // match.
                OnboardingFlowManager.Instance.ShowPlayerPreupgradeMessage();
            }
        }
    }

    public override void TransitionOut()
    {
        base.TransitionOut();
    }

    public override void TransitionOutComplete()
    {
        base.TransitionOutComplete();
    }
}
