/*
 * Runs a screen for picking and inspecting gear and boosts. The static Show methods store which
 * category to open, and whether a skip button appears, in static fields before asking
 * ScreenManager for this screen; OnShow then hands that category to m_itemGrid and resets it.
 * Clicking a grid card opens itemInfoPopup and hides the grid. Change events from the popup
 * refresh the cards and the grid and advance the onboarding tutorial, and the popup's hide event
 * brings the grid back. A second path builds card objects under scrollParent from the database and
 * centers the equipped one. Skip either jumps to the join screen or fades out and then waits for
 * the loading screen object to appear.
 */
using ObjectPersistence;
using System.Collections.Generic;
using ContentManagementSystem;
using CYVERA.Analytics;

using System;
using System.Collections;
using UnityEngine;

public class ItemSelect : ScreenBase
{
    /// <summary>
    /// Static so the value set by a static Show method survives until this instance's OnShow reads
    /// it; only ShowPregamePassiveSelect sets it true.
    /// </summary>
    private static bool showSkip;

    [SerializeField]
    ItemInfoPopup itemInfoPopup;

    // screen title
    [SerializeField]
    UILabel screenTitleLabel;

    [Header("Skip Button")]
    [SerializeField]
    UIButton backButton;

    [SerializeField]
    UIButton skipContinueButton;

    [SerializeField]
    UILabel skipButtonLabel;

    [Header("scroll block")]

    // the prefab to use for the the item when drawing the inventory
    [SerializeField]
    GameObject itemPreviewPrefab;

    // the prefab to use for the the item when drawing the inventory
    [SerializeField]
    GameObject consumablePreviewPrefab;

    // whether we're ready to procede to the game screen
    bool proceedingToGame = false;

    // the scroll viewer
    [SerializeField]
    UIScrollView scrollParent;

    // the tutorial arrow prefab
    [SerializeField]
    GameObject tutorialArrow;

    // the current item draw type
    static ItemDisplayType destinationType = ItemDisplayType.Bat;

    /// <summary>
    /// Read by SetTitle and BuildScroll. The static destinationType starts at Bat and is only
    /// changed by ShowBats, ShowGloves and ShowCleats, so the other Show methods leave it at its
    /// last value.
    /// </summary>
    public enum ItemDisplayType
    {
        Bat,
        Glove,
        Cleat,
        Passive,
        Active
    };

    // adding for nex UI
    [Header("NEW UI")]
    public ItemGrid m_itemGrid;

    /// <summary>
    /// Number of cards kept between the centered card and each end of the scroll; the build methods
    /// use one less when the panel is narrower than 600.
    /// </summary>
    [SerializeField]
    private int maxCardsFromSide = 1;

    /// <summary>
    /// Cards spawned by the build methods; DestroyCurrentCards destroys their objects and empties
    /// both lists.
    /// </summary>
    private List<ItemSelectCard> currentCards = new List<ItemSelectCard>();
    private List<ConsumableSelectCard> currentConsumableCards = new List<ConsumableSelectCard>();
    /// <summary>
    /// None means no category was requested; OnShow turns None into Bat and sets it back to None
    /// after use.
    /// </summary>
    private static ItemGrid.GridItemType destinationItemType = ItemGrid.GridItemType.None;

    public void OnBackButtonClick()
    {
        ScreenManager.ShowScreen("PlayerHub");
    }

    /// <summary>
    /// Sets the display type as well as the grid type so the title, the scroll path and the grid
    /// all agree, and clears showSkip so the button stays hidden.
    /// </summary>
    public static void ShowBats()
    {
        destinationType = ItemDisplayType.Bat;
        destinationItemType = ItemGrid.GridItemType.Bat;
        showSkip = false;
        ScreenManager.ShowScreen("ItemSelect");
    }
    
    public static void ShowGloves()
    {
        destinationType = ItemDisplayType.Glove;
        destinationItemType = ItemGrid.GridItemType.Glove;
        showSkip = false;
        ScreenManager.ShowScreen("ItemSelect");
    }

    public static void ShowCleats()
    {
        destinationType = ItemDisplayType.Cleat;
        destinationItemType = ItemGrid.GridItemType.Cleat;
        showSkip = false;
        ScreenManager.ShowScreen("ItemSelect");
    }

    /// <summary>
    /// Show screen to select uniform
    /// </summary>
    public static void ShowUniform()
    {
        // Only the grid type changes here; destinationType keeps whatever an earlier Show method
        // left in it.
        destinationItemType = ItemGrid.GridItemType.Jersey;
        showSkip = false;
        ScreenManager.ShowScreen("ItemSelect");
    }

    public static void ShowPants()
    {
        destinationItemType = ItemGrid.GridItemType.Pants;
        showSkip = false;
        ScreenManager.ShowScreen("ItemSelect");
    }

    public static void ShowArmGear()
    {
        destinationItemType = ItemGrid.GridItemType.Arms;
        showSkip = false;
        ScreenManager.ShowScreen("ItemSelect");
    }

    public static void ShowActives()
    {
        destinationItemType = ItemGrid.GridItemType.ActiveBoost;
        showSkip = false;
        ScreenManager.ShowScreen("ItemSelect");
    }

    public static void ShowPassives()
    {
        destinationItemType = ItemGrid.GridItemType.PassiveBoost;
        showSkip = false;
        ScreenManager.ShowScreen("ItemSelect");
    }

    /// <summary>
    /// Opens the same passive boost grid as ShowPassives, but with showSkip set OnShow shows a SKIP
    /// button, and HandleItemChangeState relabels it CONTINUE once an item changes.
    /// </summary>
    public static void ShowPregamePassiveSelect()
    {
        destinationItemType = ItemGrid.GridItemType.PassiveBoost;
        showSkip = true;
        ScreenManager.ShowScreen("ItemSelect");
    }

    private void SetTitle()
    {
        // For Glove the title reads "SELECT A GLOVE"; Active and Passive both read "SELECT A
        // BOOST". The ternary yields an empty string either way.
        string strDestinationType = destinationType.ToString().ToUpper();
        if (destinationType == ItemDisplayType.Active || destinationType == ItemDisplayType.Passive)
        {
            strDestinationType = "BOOST";
        }
        screenTitleLabel.text = string.Format("SELECT A{0} {1}", (destinationType == ItemDisplayType.Active) ? string.Empty : string.Empty, strDestinationType);
    }

    /// <summary>
    /// One button serves as both SKIP and CONTINUE; only its label changes.
    /// </summary>
    private void ShowSkipButton(string message)
    {
        NGUITools.SetActive(skipContinueButton.gameObject, true);
        skipButtonLabel.text = message;
    }

    private void HideSkipButton()
    {
        NGUITools.SetActive(skipContinueButton.gameObject, false);
    }

    public void OnSkipButtonClick()
    {
        // Head-to-head goes straight to the join screen with no fade and without setting
        // proceedingToGame.
        if (GameMode.GetGameMode() == eGameMode.HeadToHead)
        {
            ScreenManager.ShowScreen("JoinGameScreen");
        }
        else
        {

            // The flag is set before the coroutine starts so that TransitionOutComplete, run when
            // this screen leaves, knows to hook up the loading screen.
            proceedingToGame = true;
            StartCoroutine(ProceedToGameRoutine());
            CYVERA.Analytics.AnalyticsManager.LogGameStart();
        }
    }

    IEnumerator ProceedToGameRoutine()
    {
        FadeToBlack.FadeIn(0.5f, 0.1f, iTween.EaseType.easeInExpo, null);
        // Waits 0.6 seconds, the sum of the 0.5 and 0.1 passed to the fade, before switching to
        // the loading screen.
        yield return new WaitForSeconds(0.6f);
        ScreenManager.ShowScreen("LoadingScreen");
    }

    void BuildEquipmentScroll(EquipmentStore.eEquipmentType equipmentType)
    {
        scrollParent.ResetPosition();
        // The shard type is needed only for the promo check below, which looks for a shard
        // matching each item's id.
        ShardData.ShardType shardType = ShardManager.EquipmentToShardTypeConversion(equipmentType);

        // Old cards are destroyed first so rebuilding never stacks a second set under
        // scrollParent.
        DestroyCurrentCards();

        List<IEquipment> allItems = DatabaseManager.EquipmentDb.GetAllEquipmentByType(equipmentType);
        List<IEquipment> onSaleItems = new List<IEquipment>();
        List<IEquipment> promoItems = new List<IEquipment>();
        for (int i = 0; i < allItems.Count; i++)
        {
            //if on sale, and the user does not have it.
            if (allItems[i].IsOnSale && !DatabaseManager.ActiveUser.OwnsEquipment(allItems[i]))
            {
                onSaleItems.Add(allItems[i]);
            }
            // Promo-only items stay listed only if the user owns them or holds a shard for them;
            // an item can also land in the sale list.
            if (allItems[i].PromoOnly && !DatabaseManager.ActiveUser.OwnsEquipment(allItems[i]) && ShardManager.Instance.GetShardByTypeAndId(shardType, allItems[i].Id) == null)
            {
                promoItems.Add(allItems[i]);
            }
        }
        // check the promo items.  If the player has it or the player has the shard, do NOT skip.  Else skip
        for (int i = 0; i < promoItems.Count; i++)
        {
            allItems.Remove(promoItems[i]);
        }
        // move all of the sale items to the front of the list
        for (int i = 0; i < onSaleItems.Count; i++)
        {
            allItems.Remove(onSaleItems[i]);
            // Each sale item is moved to index 0 in turn, so sale items end up in reverse order:
            // with [X,A,Y,B] and sales A,B, the list becomes [A,X,Y,B] and then [B,A,X,Y].
            allItems.Insert(0, onSaleItems[i]);
        }

        int indexOfNewestTileItemUnlocked = 0;
        int numberOfTileItemsUnlocked = 0;

        // With maxCardsFromSide = 1, a 500-wide panel gives an offset of 0 and an 800-wide one
        // gives 1.
        int offsetFromEachEdge = scrollParent.panel.width < 600 ? maxCardsFromSide - 1 : maxCardsFromSide;
        int indexToCenter = offsetFromEachEdge;
        for (int i = 0; i < allItems.Count; i++)
        {
            GameObject itemPreview = NGUITools.AddChild(scrollParent.gameObject, itemPreviewPrefab);
            var isc = itemPreview.GetComponent<ItemSelectCard>();
            isc.BuildCard(allItems[i]);
            isc.OnItemClick += HandleEquipmentItemClick;
            currentCards.Add(isc);

            // EquipmentUsed is indexed by the item's type as an int and holds the id equipped in
            // that slot. The two checks clamp the centered index to the range [offset,
            // Count-offset-1]: with offset 1 and 10 items, an equipped card at 9 becomes 8, and
            // one at 0 leaves the default 1.
            if (DatabaseManager.ActiveUser.EquipmentUsed[(int)allItems[i].Type] == allItems[i].Id)
            {
                if (i > offsetFromEachEdge)
                {
                    indexToCenter = i;
                }
                if (i > allItems.Count - (offsetFromEachEdge + 1))
                {
                    indexToCenter = allItems.Count - (offsetFromEachEdge + 1);
                }
            }
            
            ++indexOfNewestTileItemUnlocked;
            if (isc.Owned)
            {
                ++numberOfTileItemsUnlocked;
            }
        }
        // Centering is put off by one frame so it runs after the grid has laid out the new cards.
        // The index lookup assumes at least indexToCenter+1 cards were built.
        scrollParent.GetComponent<UIGrid>().repositionNow = true;
        StartCoroutine(RecenterOnNextFrame(currentCards[indexToCenter].transform));
    }

    void BuildConsumableScroll(ConsumableStore.eType type)
    {
        // Follows the same steps as BuildEquipmentScroll but has no promo filtering, and the
        // equipped test asks whether the user is using the consumable.
        scrollParent.ResetPosition();
        DestroyCurrentCards();
        List<IConsumable> allConsumables = null;
        if (type == ConsumableStore.eType.Active)
        {
            allConsumables = DatabaseManager.ConsumableDb.GetActives();
        }
        else
        {
            allConsumables = DatabaseManager.ConsumableDb.GetPassives();
        }

        // Old cards have already been destroyed, so a null list leaves the scroll empty.
        if (allConsumables == null)
        {
            return;
        }

        List<IConsumable> onSaleItems = new List<IConsumable>();
        for (int i = 0; i < allConsumables.Count; i++)
        {
            if (allConsumables[i].IsOnSale)
            {
                onSaleItems.Add(allConsumables[i]);
            }
        }

        // move all of the sale items to the front of the list
        for (int i = 0; i < onSaleItems.Count; i++)
        {
            allConsumables.Remove(onSaleItems[i]);
            allConsumables.Insert(0, onSaleItems[i]);
        }

        int offsetFromEachEdge = scrollParent.panel.width < 600 ? maxCardsFromSide - 1 : maxCardsFromSide;
        int indexToCenter = offsetFromEachEdge;

        for (int i = 0; i < allConsumables.Count; i++)
        {
            GameObject itemPreview = NGUITools.AddChild(scrollParent.gameObject, consumablePreviewPrefab);
            ConsumableSelectCard scsc = itemPreview.GetComponent<ConsumableSelectCard>();
            scsc.OnCardClick += HandleBoostItemClick;
            scsc.ShowItem(allConsumables[i]);
            currentConsumableCards.Add(scsc);
            // refresh the panel when information changes on the preview panel
            scsc.OnTriggerRefresh += OnTriggerRefresh;

            if (DatabaseManager.ActiveUser.IsUsingConsumable(allConsumables[i]))
            {
                if (i > offsetFromEachEdge)
                {
                    indexToCenter = i;
                }

                if (i > allConsumables.Count - (offsetFromEachEdge + 1))
                {
                    indexToCenter = allConsumables.Count - (offsetFromEachEdge + 1);
                }
            }
        }
        scrollParent.GetComponent<UIGrid>().repositionNow = true;
        StartCoroutine(RecenterOnNextFrame(currentConsumableCards[indexToCenter].transform));
    }

    void RecenterOn(Transform t)
    {
        scrollParent.GetComponent<UICenterOnChild>().CenterOn(t, false);
    }

    void ResetScrollPosition()
    {
        scrollParent.ResetPosition();
    }

    /// <summary>
    /// UICenterOnChild is switched on only for this one centering; its onFinished callback switches
    /// it off again and removes itself, so it stays off between calls.
    /// </summary>
    IEnumerator RecenterOnNextFrame(Transform t)
    {
        yield return null;
        scrollParent.GetComponent<UICenterOnChild>().enabled = true;
        scrollParent.GetComponent<UICenterOnChild>().onFinished = () =>
        {
            scrollParent.GetComponent<UICenterOnChild>().enabled = false;
            scrollParent.GetComponent<UICenterOnChild>().onFinished = null;
        };

        RecenterOn(t);
    }

    /// <summary>
    /// Unity's Destroy removes the objects later in the frame, but the lists are cleared at once,
    /// so any later lookups see no cards.
    /// </summary>
    void DestroyCurrentCards()
    {
        foreach (ItemSelectCard isc in currentCards)
        {
            Destroy(isc.gameObject);
        }
        foreach (ConsumableSelectCard scsc in currentConsumableCards)
        {
            Destroy(scsc.gameObject);
        }
        currentCards.Clear();
        currentConsumableCards.Clear();
    }

    /// <summary>
    /// Refreshes every card of both kinds, whichever card raised the event.
    /// </summary>
    void OnTriggerRefresh()
    {
        // just refresh
        if (currentConsumableCards.Count > 0)
        {
            foreach (ConsumableSelectCard scsc in currentConsumableCards)
            {
                scsc.Refresh();
            }
        }


        if (currentCards.Count > 0)
        {
            foreach (ItemSelectCard isc in currentCards)
            {
                isc.Refresh();
            }
        }
    }

    /// <summary>
    /// Refreshes the card whose id matches the changed boost and every card showing as equipped, so
    /// both the new choice and the one it replaced update; the grid is then redrawn as well.
    /// </summary>
    void RefreshBoost(ObjectPersistence.IConsumable boost)
    {
        // just refresh
        if (currentConsumableCards.Count > 0)
        {
            foreach (ConsumableSelectCard scsc in currentConsumableCards)
            {
                if (scsc.Item.Id == boost.Id)
                {
                    scsc.Refresh();
                }
                else if (scsc.Equipped)
                {
                    scsc.Refresh();
                }
            }
        }
        m_itemGrid.RefreshItemGrid();
    }

    /// <summary>
    /// Follows the same pattern as RefreshBoost: the card matching the changed equipment and any
    /// equipped cards are redrawn, then the grid.
    /// </summary>
    void RefreshEquipment(ObjectPersistence.IEquipment eq)
    {
        // just refresh
        if (currentCards.Count > 0)
        {
            foreach (ItemSelectCard isc in currentCards)
            {
                if (isc.Equipment.Id == eq.Id)
                {
                    isc.Refresh();
                }
                else if (isc.Equipped)
                {
                    isc.Refresh();
                }
            }
        }
        m_itemGrid.RefreshItemGrid();
    }

    void RefreshUniforms()
    {
        m_itemGrid.RefreshItemGrid();
    }
    
    /// <summary>
    /// Builds the scroll for the current destinationType and logs the matching analytics state; no
    /// branch matches a value outside the five enum members.
    /// </summary>
    void BuildScroll()
    {
        if (destinationType == ItemDisplayType.Bat)
        {
            BuildEquipmentScroll(EquipmentStore.eEquipmentType.Bat);
            CYVERA.Analytics.AnalyticsManager.TrackState(StateNames.EquipBat, null);
        }
        else if (destinationType == ItemDisplayType.Glove)
        {
            BuildEquipmentScroll(EquipmentStore.eEquipmentType.Glove);
            CYVERA.Analytics.AnalyticsManager.TrackState(StateNames.EquipGlove, null);
        }
        else if (destinationType == ItemDisplayType.Cleat)
        {
            BuildEquipmentScroll(EquipmentStore.eEquipmentType.Cleat);
            CYVERA.Analytics.AnalyticsManager.TrackState(StateNames.EquipCleat, null);
        }
        else if (destinationType == ItemDisplayType.Passive)
        {
            BuildConsumableScroll(ConsumableStore.eType.Passive);
            CYVERA.Analytics.AnalyticsManager.TrackState(StateNames.EquipPassive, null);
        }
        else if (destinationType == ItemDisplayType.Active)
        {
            BuildConsumableScroll(ConsumableStore.eType.Active);
            CYVERA.Analytics.AnalyticsManager.TrackState(StateNames.EquipActive, null);
        }
    }

    /// <summary>
    /// Scroll card clicks open the popup but leave the grid as it is, unlike the grid card handlers
    /// further down.
    /// </summary>
    void HandleEquipmentItemClick(ObjectPersistence.IEquipment item)
    {
        itemInfoPopup.ShowEquipment(item);
    }

    void HandleBoostItemClick(ObjectPersistence.IConsumable boost)
    {
        itemInfoPopup.ShowBoost(boost);
    }

    /// <summary>
    /// Runs after every equipment, boost or uniform change. In pregame mode the skip button becomes
    /// CONTINUE. In tutorial mode the BatSelectable state reports an equipment upgrade and
    /// BoostSelectable reports a boost purchase; other states do nothing.
    /// </summary>
    void HandleItemChangeState()
    {
        if (showSkip)
        {
            ShowSkipButton("CONTINUE");
        }

        if (OnboardingFlowManager.Instance.IsInTutorialMode)
        {
            if (OnboardingFlowManager.Instance.TutorialState == Inventory.TutorialState.BatSelectable)
            {
                OnboardingFlowManager.Instance.EquipmentUpgraded();
            }
            else if (OnboardingFlowManager.Instance.TutorialState == Inventory.TutorialState.BoostSelectable)
            {
                OnboardingFlowManager.Instance.BoostPurchased();
            }
        }
    }

    void HandleEquipmentChange(ObjectPersistence.IEquipment eq)
    {
        // The cards are refreshed before the state is handled, so the tutorial step fires after
        // the display is already up to date.
        Debug.Log("HandleEquipmentChange");
        this.RefreshEquipment(eq);
        HandleItemChangeState();
    }

    void HandleBoostChange(ObjectPersistence.IConsumable boost)
    {
        Debug.Log("HandleBoostChange");
        this.RefreshBoost(boost);
        HandleItemChangeState();
    }

    void HandleUniformChange(ObjectPersistence.UniformData uniform)
    {
        Debug.Log("HandleUniformChange");
        this.RefreshUniforms();
        HandleItemChangeState();
    }

    // event handling when itemInfoPopup returns back to the grid
    void OnPopupHide()
    {
        m_itemGrid.ShowGrid();
    }

    /// <summary>
    /// The grid stays hidden while the popup is open; OnPopupHide shows it again when the popup
    /// closes.
    /// </summary>
    void HandleEquipmentCardClick(ObjectPersistence.IEquipment equipment)
    {
        itemInfoPopup.ShowEquipment(equipment);
        m_itemGrid.HideGrid();
    }

    void HandleBoostCardClick(ObjectPersistence.IConsumable boost)
    {
        itemInfoPopup.ShowBoost(boost);
        m_itemGrid.HideGrid();
    }

    void HandleUniformCardClick(ObjectPersistence.UniformData uniform)
    {
        itemInfoPopup.ShowUniform(uniform);
        m_itemGrid.HideGrid();
    }

    public override void OnAwake()
    {
        // Handlers are subscribed here, once per instance, so every later show reuses them.
        base.OnAwake();

        // register event listener for when popup is absent
        itemInfoPopup.OnHide += OnPopupHide;

        itemInfoPopup.OnEquipmentChange += HandleEquipmentChange;
        itemInfoPopup.OnBoostChange += HandleBoostChange;
        itemInfoPopup.OnUniformChange += HandleUniformChange;

        // register events for the grid
        m_itemGrid.OnEquipmentClick += HandleEquipmentCardClick;
        m_itemGrid.OnUniformClick += HandleUniformCardClick;
        m_itemGrid.OnBoostClick += HandleBoostCardClick;
    }

    protected override void OnShow()
    {
        base.OnShow();

        // default to equipment bats page
        if (destinationItemType == ItemGrid.GridItemType.None)
        {
            destinationItemType = ItemGrid.GridItemType.Bat;
        }

        m_itemGrid.ResetOnShow();
        m_itemGrid.ShowItemGrid(destinationItemType);
        // Resetting here means only the first show after a Show method call uses its category.
        destinationItemType = ItemGrid.GridItemType.None;

        PlayerModelOverlay.ShowPreviewTexture();
        PlayerModelOverlay.MovePanelToPosition(PlayerModelOverlay.ModelPreview.ITEM_SELECT);
        // Closes, with no animation, any popup still open from an earlier visit, so the grid is
        // what appears.
        itemInfoPopup.HideImmediate();
        if (showSkip)
        {
            ShowSkipButton("SKIP");
        }
        else
        {
            HideSkipButton();
        }

    }

    public override void TransitionIn()
    {
        base.TransitionIn();
    }

    public override void TransitionInComplete()
    {
        base.TransitionInComplete();
    }

    public override void TransitionOut()
    {
        // Clears the player model preview of the equipment and uniform tried on here, then unloads
        // assets no longer referenced and forces a garbage collection before the base transition.
        PlayerModelOverlay.ResetEquipment();
        PlayerModelOverlay.ResetUniform();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        base.TransitionOut();
    }

    public override void TransitionOutComplete()
    {
        base.TransitionOutComplete();

        // Runs only after the skip path set the flag; clearing it first means later exits from
        // this screen do not trigger the loading hook.
        if (proceedingToGame)
        {
            proceedingToGame = false;
            // Started on ScreenManager.Instance rather than on this component, so it runs apart
            // from this screen's object.
            ScreenManager.Instance.StartCoroutine(TriggerLoadingScreen());
        }
    }

    /// <summary>
    /// Polls once per frame for a root object named LoadingScreen. Because of the do-while it
    /// yields one frame even when the object is found on the first try, then notifies it that the
    /// previous transition out is done.
    /// </summary>
    IEnumerator TriggerLoadingScreen()
    {
        GameObject go = null;
        do
        {
            go = GameObject.Find("/LoadingScreen");
            yield return null;
        }
        while (go == null);

        go.GetComponent<LoadingScreen>().PreviousTransOutComplete();
    }
}
