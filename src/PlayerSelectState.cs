/*
 * Drives the pregame player-select screen. It builds a horizontal scroll of year groups of player
 * cards, updates the derby title and logo as the scroll centers on a year, and controls whether
 * the bottom-bar buttons and the play action are available. BuildState, also reached through
 * Rebuild, builds or refreshes the groups, redraws the bottom bar, then applies the tutorial stage
 * and screenState. Groups are cached in yearGroupCards, so later builds only refresh them until
 * ForceRebuild destroys them.
 */
using UnityEngine;
using System.Collections.Generic;

using ObjectPersistence;

public class PlayerSelectState : PregameUIState
{
    /// <summary>
    /// Applies only after the tutorial stages: PlayerSelect shows the year scroll with a NEXT
    /// button, EquipmentSelect hides it and shows the player preview, and Normal adds nothing to
    /// the base build.
    /// </summary>
    public enum ScreenState
    {
        Normal,
        PlayerSelect,
        EquipmentSelect,
    }

    [SerializeField]
    UIScrollView yearScroll;
    [SerializeField]
    UIAnchor centerScrollAnchor;

    [SerializeField]
    GameObject yearGroupPrefab;
    [SerializeField]
    PlayerSelectBottomBar bottomBar;
    [SerializeField]
    ASGLogo asgLogo;
    [SerializeField]
    UILabel yearTitle;
    [SerializeField]
    PlayerModelPreview playerPreview;
    [SerializeField]
    UILabel actionButtonText;
    [SerializeField]
    Color playPixelColor;
    [SerializeField]
    WatchVideoButton watchVideoButton;

    [Header("Group Options")]
    [SerializeField]
    float groupSpacing;
    [SerializeField]
    float groupScaleFactor;

    //------------------------------------------------------
    public ScreenState screenState = ScreenState.Normal;

    List<YearOptionData> yearOptions = new List<YearOptionData>();

    /// <summary>
    /// An entry means that year's group object exists under the scroll; BuildScrollBlock then
    /// refreshes it instead of creating another.
    /// </summary>
    Dictionary<YearOptionData, PlayerYearGroup> yearGroupCards
        = new Dictionary<YearOptionData, PlayerYearGroup>();

    /// <summary>
    /// Checked by PlayClick for every mode except head-to-head; cleared during the early tutorial
    /// stages.
    /// </summary>
    bool canEnterGame = true;

    bool waitingForServerResponse = false;

    //-------------------------------------------------------
    void Awake()
    {
        // The scroll's UICenterOnChild reports the child it starts centering on, which
        // OnCenterStart turns into the year title.
        yearScroll.GetComponent<UICenterOnChild>().onCenterStart += OnCenterStart;
    }

    void Update()
    {
        // The anchor's camera is set on the first frame the screen manager's common camera exists,
        // and it is not replaced after that.
        if (centerScrollAnchor.uiCamera == null
            && ScreenManager.Instance.CommonCamera != null)
        {
            centerScrollAnchor.uiCamera = ScreenManager.Instance.CommonCamera;
        }
    }

    //-------------------------------------------------------
    public override void Rebuild()
    {
        BuildState();
    }

    public void BuildState()
    {
        NGUITools.SetActive(playerPreview.gameObject, false);
        BuildScrollBlock();

        // ShowCurrentInfo re-enables every bottom-bar button, so the DisableEquipment calls below
        // must come after it.
        bottomBar.ShowCurrentInfo();

        PlayerModelOverlay.ShowCurrent(PlayerModelOverlay.Position.LeftCloseup);

        actionButtonText.text = "PLAY";
        CornerPixelAnimation.SetColor(playPixelColor);

        ShowWatchVideoButton();

        // NotStarted and PlayerSelectable both lock equipment and play and hide the video button,
        // FirstGame unlocks both, and only later stages consult screenState.
        if (DatabaseManager.ActiveUser.InventoryTutorialState == Inventory.TutorialState.NotStarted)
        {
            DisableEquipment();
            DisablePlayButton();
            watchVideoButton.Hide();
        }
        else if (DatabaseManager.ActiveUser.InventoryTutorialState == Inventory.TutorialState.PlayerSelectable)
        {
            DisableEquipment();
            DisablePlayButton();
            watchVideoButton.Hide();
        }
        else if ( DatabaseManager.ActiveUser.InventoryTutorialState == Inventory.TutorialState.FirstGame)
        {
            EnableEquipment();
            EnablePlayButton();
        }
        else
        {
            if (screenState == ScreenState.PlayerSelect)
            {
                DisableEquipment();
                NGUITools.SetActive(yearScroll.gameObject, true);
                NGUITools.SetActive(playerPreview.gameObject, false);

                actionButtonText.text = "NEXT";
            }
            else if (screenState == ScreenState.EquipmentSelect)
            {
                EnableEquipment();              
                PlayerModelOverlay.GoToPosition(PlayerModelOverlay.Position.LeftCloseup);
                
                NGUITools.SetActive(yearScroll.gameObject, false);
                NGUITools.SetActive(playerPreview.gameObject, true);
            }
        }
    }

    void ShowWatchVideoButton()
    {   
        watchVideoButton.SetCurrencyReward( Currency.Type.SeltaLor, AdManager.adRewardSeltaLor );
    }

    /// <summary>
    /// Only refreshes groups that already exist; years without a group are not added here, unlike
    /// in BuildState.
    /// </summary>
    public void Refresh()
    {
        List<YearOptionData> yearOpts = DatabaseManager.YearDb.GetYearOptions();

        foreach (YearOptionData yearData in yearOpts)
        {
            if (yearGroupCards.ContainsKey(yearData))
            {
                yearGroupCards[yearData].RefreshCards();
            }
        }
                
        bottomBar.ShowCurrentInfo();
    }

    public void ShowPassiveConsumables()
    {
        // Ignores taps once the pregame UI has started proceeding to the game.
        if ( PregameUI.Instance.IsProceeding )
            return;

		PregameUI.Instance.ShowItemSelectState(ConsumableStore.eType.Passive );
    }

    public void ShowActiveConsumables()
    {
        if ( PregameUI.Instance.IsProceeding )
            return;

        // Uses the same threshold as the bottom bar's locked look: with one slot or fewer, the
        // active list is not opened and TryUnlockActiveConsumables runs instead.
        if ( DatabaseManager.ActiveUser.ConsumableSlotsUnlocked <= 1 )
        {
			TryUnlockActiveConsumables();
        }
        else
        {
            PregameUI.Instance.ShowItemSelectState(ConsumableStore.eType.Active);
        }
    }

	void TryUnlockActiveConsumables()
	{
	}

    public void PlayClick()
    {
        // Head-to-head ignores canEnterGame and the tutorial steps and just opens the join screen.
        if (GameMode.GetGameMode() == eGameMode.HeadToHead)
        {
            TryEnterDerby();
        }
        else if (canEnterGame)
        {
            DisableEquipment();

            // Any unfinished tutorial forces Arcade mode. Outside FirstGame it also marks the
            // tutorial complete and moves onboarding to the derby stage. The user list is saved in
            // both cases before proceeding.
            if (DatabaseManager.ActiveUser.InventoryTutorialState != Inventory.TutorialState.Complete)
            {
                GameMode.SetGameMode(eGameMode.Arcade);
                if (DatabaseManager.ActiveUser.InventoryTutorialState != Inventory.TutorialState.FirstGame)
                {
                    DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.Complete;
                    DatabaseManager.ActiveUser.OnboardingState = OnboardingManager.eStage.Derby;
                }

                DatabaseManager.UserDb.SaveList();
            }

            PregameUI.Instance.ProceedToGame();
        }
    }

    public void DisablePlayButton()
    {
        canEnterGame = false;
    }

    public void EnablePlayButton()
    {
        canEnterGame = true;
    }

    public void DisableEquipment()
    {
        bottomBar.DisableEquipment();
    }

    public void EnableEquipment()
    {
        bottomBar.EnableEquipment();
    }

    //-------------------------------------------------------
    public void ForceRebuild()
    {
        // Destroys every cached group object and empties the cache, so the next BuildScrollBlock
        // recreates all groups from the database.
        foreach (var group in yearGroupCards)
        {
            NGUITools.Destroy(group.Value.gameObject);
        }

        yearGroupCards.Clear();
    }

    /// <summary>
    /// Relies on BuildScrollBlock replacing "(Clone)" with the year: a group named
    /// "PlayerYearGroup2015" gives "2015", and other centered objects are ignored.
    /// </summary>
    void OnCenterStart(GameObject target)
    {
        if (target.name.Contains("PlayerYearGroup"))
        {
            var year = target.name.Replace("PlayerYearGroup", string.Empty);
            yearTitle.text = "HOME RUN DERBY " + year;
            asgLogo.FadeToYear(year);
        }
    }

    void BuildScrollBlock()
    {
        yearScroll.ResetPosition();

        // Ends as the first year whose group is created in this call; if every group already
        // existed it stays empty, and the title and logo are left as they were.
        var centerYear = string.Empty;

        List<YearOptionData> opts = DatabaseManager.YearDb.GetYearOptions();

        PlayerYearGroup previousYearGroup = null;

        foreach (YearOptionData opt in opts)
        {
            // Cached groups are refreshed even if their year is now locked; a locked year without
            // a group is skipped.
            if (yearGroupCards.ContainsKey(opt))
            {
                yearGroupCards[opt].RefreshCards();
            }
            else if (!opt.IsLocked)
            {
                var activePlayerData = DatabaseManager.PlayerDb.GetActivePlayersByYear(opt.Year);

                // This check runs before promo players are removed, so a year whose only players
                // are unowned promos still gets an empty group.
                if (activePlayerData.Count == 0)
                {
                    continue;
                }

                var promoPlayers = new List<Player>();

                // Unowned promo-only players are collected first and removed afterwards, so the
                // indexed loop never walks a list that is shrinking.
                for (var i = 0; i < activePlayerData.Count; i++)
                {
                    if (activePlayerData[i].PromoOnly
                        && !DatabaseManager.ActiveUser.PlayersOwned.Contains(activePlayerData[i].Id))
                    {
                        promoPlayers.Add(activePlayerData[i]);
                    }
                }

                for (var i = 0; i < promoPlayers.Count; i++)
                {
                    activePlayerData.Remove(promoPlayers[i]);
                }

                var playerGroup = NGUITools.AddChild(yearScroll.gameObject, yearGroupPrefab);
                playerGroup.name = playerGroup.name.Replace("(Clone)", opt.Year.ToString());
                PlayerYearGroup playerGroupScript = playerGroup.GetComponent<PlayerYearGroup>();
                
                playerGroupScript.BuildYearCards(activePlayerData);

                // previousYearGroup tracks only groups created in this call, so the first new
                // group keeps the prefab's position. Example: previous width 400, current width
                // 300 and spacing 50 place the new group 200 + 150 + 50 = 400 units right of the
                // previous one.
                if (previousYearGroup != null)
                {
                    Vector4 prevBounds = previousYearGroup.CardBounds();
                    Vector4 currBounds = playerGroupScript.CardBounds();

                    float prevWidth = prevBounds.z - prevBounds.x;
                    float currWidth = currBounds.z - currBounds.x;

                    Vector3 newPosition = previousYearGroup.transform.localPosition;
                    newPosition.x += (prevWidth / 2) + (currWidth / 2) + groupSpacing;

                    playerGroupScript.SetInitialPosition(newPosition, groupScaleFactor);
                }

                yearGroupCards.Add(opt, playerGroupScript);
                previousYearGroup = playerGroupScript;

                if (string.IsNullOrEmpty(centerYear))
                {
                    centerYear = opt.Year.ToString();
                }
            }
        }

        if (!string.IsNullOrEmpty(centerYear))
        {
            yearTitle.text = "HOME RUN DERBY " + centerYear;
            asgLogo.SetYear(centerYear);
        }

        yearScroll.ResetPosition();
    }

    void TryEnterDerby()
    {
        ScreenManager.ShowScreen("JoinGameScreen", false);
    }

    /// <summary>
    /// Success only has an effect when the user holds a ticket: it spends one, saves, records the
    /// game id, blocks input and opens the multiplayer scorecard. Failures close label popups and
    /// show a modal, with a separate message for a full game; OK simply closes it.
    /// </summary>
    void OnEnterDerbyResponse(EnterDerbyResponse response)
    {
        waitingForServerResponse = false;

        if (response.Status == ResponseStatus.Succeeded)
        {
            if (DatabaseManager.ActiveUser.Tickets > 0)
            {
                DatabaseManager.ActiveUser.Tickets--;
                DatabaseManager.ActiveUser.HasSpentTicket = true;

                DatabaseManager.UserDb.SaveList();

                CYVERA.Network.MultiplayerBlackboard.GameID = response.GameID;

                DerbyNetwork.Instance.UpdateUserTrackerData();

                ScreenManager.Instance.BlockInput = true;

                string scene = "MPScorecard2015";
                ScreenManager.ShowScreen(scene, false);
            }
        }
        else
        {
            Debug.Log("response error: " + response.ToString());

            PopupFactory.CloseAllLabelPopups();

            if (response.IsFull)
            {
                var popup = PopupFactory.CreateModalPopup(Localization.instance.Get("$Multiplayer_Full"), PopupButtons.OK);
                popup.GetResult((result) =>
                {
                    popup.Close();
                });
            }
            else
            {
                var popup = PopupFactory.CreateModalPopup("Error joining multiplayer game.", PopupButtons.OK);
                popup.GetResult((result) =>
                {
                    popup.Close();
                });
            }
        }
    }
}
