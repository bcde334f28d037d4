/*
 * Runs a modal purchase dialog. Each SetUpFor method fills the labels, icons and price for one
 * kind of purchase: equipment, a consumable stack, a consumable slot, a player, a multiplayer
 * round replay or an objective skip. It also stores the kind in reason and computes costType and
 * canAfford for it. Run is a coroutine that waits until a button, Escape or
 * PopupDraggableContentClosed sets Result, then charges currency, records the purchase, saves and
 * either syncs online or queues an offline transaction. An unaffordable confirm opens the currency
 * purchase flow instead. A successful rewarded video grants currency and re-runs the current setup
 * through RefreshPopup, so price and affordability are recomputed.
 */
using UnityEngine;
using System.Collections;
using System;
using Types = ObjectPersistence.EquipmentStore.eEquipmentType;

/// <summary>
/// This is the script attached to the prefab for the generic
/// purchase popup.
/// </summary>
public class PurchasePopup : MonoBehaviour {

    #region Fields

    /// <summary>
    /// This is the sprite that holds this prefab together.
    /// </summary>
    [SerializeField]
    private UISprite backing;

    /// <summary>
    /// Parent of the power and contact rows; hidden when both stats are zero or when the purchase
    /// has no stats.
    /// </summary>
    [SerializeField]
    private GameObject statRoot;

    /// <summary>
    /// This is the power stat label
    /// </summary>
    [SerializeField]
    private UILabel powerLabel;

    /// <summary>
    /// This is the contact stat label.
    /// </summary>
    [SerializeField]
    private UILabel contactLabel;

    /// <summary>
    /// This is the item name. Its output is displayed here.
    /// </summary>
    [SerializeField]
    private UILabel nameLabel;

    /// <summary>
    /// This is the label where the item description is displayed.
    /// </summary>
    [SerializeField]
    private UILabel descriptionLabel;

    /// <summary>
    /// This is the label where the cost of the item is displayed.
    /// </summary>
    [SerializeField]
    private UILabel costLabel;

    /// <summary>
    /// A reference to the UISprite that draws this item's icon.
    /// </summary>
    [SerializeField]
    private UISprite itemIcon;

    /// <summary>
    /// A reference to the UISprite that draws the artwork rep for this item.
    /// </summary>
    [SerializeField]
    private UISprite genericIcon;

    /// <summary>
    /// Container for the consumable badge sprites; shown only for consumable purchases, in place of
    /// itemIcon.
    /// </summary>
    [SerializeField]
    private GameObject consumableItem;

    [SerializeField]
    private UISprite consumableIcon;

    [SerializeField]
    private UISprite consumableBadgeBacking;

    [SerializeField]
    private UISprite consumableFillableSprite;

    [SerializeField]
    private UISprite consumableFullGameSprite;

    /// <summary>
    /// Head texture for player purchases, filled from PlayerModelOverlay rather than from the
    /// Player object.
    /// </summary>
    [SerializeField]
    private UITexture playerIcon;

    [SerializeField]
    private UITexture teamIcon;

    /// <summary>
    /// This is the cancel button.
    /// </summary>
    [SerializeField]
    private GameObject cancelButtonRoot;

    /// <summary>
    /// This is the purchase button.
    /// </summary>
    [SerializeField]
    private UISprite purchaseButtonRoot;

    /// <summary>
    /// Ad button; its label text is rebuilt by UpdateAdButtonLabel at the end of the setups that
    /// call it.
    /// </summary>
    [SerializeField]
    private GameObject adButtonRoot;

    [SerializeField]
    private UILabel adButtonLabel;

    [SerializeField]
    private UILabel purchaseButtonLabel;

    /// <summary>
    /// This is the button root for single button popups like the
    /// "free reward received" popup.
    /// </summary>
    [SerializeField]
    private GameObject singleButtonRoot;

    [SerializeField]
    private GameObject saleRoot;

    /// <summary>
    /// Quantity picker; only SetUpForConsumable turns it on, and the equipment, slot and skip
    /// setups turn it off.
    /// </summary>
    [SerializeField]
    private GameObject multiPurchaseRoot;

    [SerializeField]
    private UILabel multiPurchaseLabel;

    /// <summary>
    /// Quantity buttons; their clicks are handled by OnIncrementClicked and OnDecrementClicked.
    /// </summary>
    [SerializeField]
    private GameObject incrementPurchaseQuantity;

    [SerializeField]
    private GameObject decrementPurchaseQuantity;

    /// <summary>
    /// This int stores the current amount of consumables per purchase.
    /// </summary>
    private int currentConCount;

    /// <summary>
    /// This int stores the current price of the item.
    /// </summary>
    private int currentMultiConCost;

    /// <summary>
    /// This is the popup result.
    /// </summary>
    public Reason reason;

    /// <summary>
    /// This holds the equipment that's being purchased.
    /// </summary>
    private ObjectPersistence.IEquipment equipment;

    /// <summary>
    /// Set by SetUpForConsumable. The quantity handlers and Run's consumable branch read it without
    /// a null check, so it must be set before they run.
    /// </summary>
    private ObjectPersistence.IConsumable consumable;

    /// <summary>
    /// This is the player that is being purchased.
    /// </summary>
    private ObjectPersistence.Player player;

    /// <summary>
    /// This holds the quest group that's being purchased.
    /// </summary>
    private ObjectPersistence.ObjectiveDataGroup objective;

    /// <summary>
    /// One-based round number; Run and the setup read the tunable ReplayRounds entry at
    /// multiplayerRound - 1.
    /// </summary>
    private int multiplayerRound;

    /// <summary>
    /// This holds the currency type of this item.
    /// </summary>
    private Currency.Type costType;

    /// <summary>
    /// Used to determine if the user can afford the currently inspected purchase.
    /// </summary>
    private bool canAfford;

    private readonly int adRewardCoins = 400;

    private readonly int adRewardSeltaLor = 1;

    private static readonly int HeightWithDescription = 250;
    private static readonly int HeightWithoutDescription = 250;
    private static readonly string TicketSpriteName = "Ticket";

    /// <summary>
    /// Records which setup ran. Run picks its charging branch from it, and RefreshPopup picks the
    /// setup to repeat.
    /// </summary>
    public enum Reason
    {
        Equipment,
        Consumable,
        ConsumableSlot,
        Player,
        ReplayMultiplayerRound,
        SkipObjective,
        Ticket
    }

    #endregion

    #region Properties

    /// <summary>
    /// This is the popup result property.
    /// </summary>
    public PopupResult Result { set; get; }

    #endregion

    #region Public Functions

    /// <summary>
    /// Closes the prefab.
    /// </summary>
    public void Close()
    {
        Destroy( gameObject );
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Setting OK ends Run's wait loop and is handled exactly like pressing the purchase button.
    /// </summary>
    private void PopupDraggableContentClosed()
    {
        Result    = PopupResult.OK;
    }

    private void Update()
    {
        // Escape is ignored while a label popup is open, so that popup can consume the key
        // instead.
        if (!PopupFactory.IsLabelPopupActive)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Cancels only when nothing has been chosen yet, so Escape never overrides a
                // button result set earlier in the frame.
                if (Result == PopupResult.None)
                    Result = PopupResult.Cancel;
            }
        }
    }

    /// <summary>
    /// Gets the result of the popup for the specified callback.
    /// </summary>
    public IEnumerator Run( Action<PopupResult> callback )
    {
        // Held true for the whole wait. It is cleared before any charging or callback, so popups
        // opened afterwards see no modal.
        PopupFactory.IsModalPopupActive = true;
        while ( Result == PopupResult.None )
            yield return null;
        PopupFactory.IsModalPopupActive = false;

        // An unaffordable popup never charges. Whatever was chosen, it ends by reporting Cancel.
        if ( !canAfford )
        {
            if ( Result == PopupResult.Ad )
            {
                //Handled in OnAdButtonClicked listener
            }
            else if( Result == PopupResult.OK )
            {
                // The caller hears Cancel before the currency purchase screen opens, so it will
                // not treat the item as bought.
                callback( PopupResult.Cancel );
                if( CurrencyBar.Instance != null )
                {
                    // PopupState records which currency screen is being opened; any cost type
                    // other than Coins is stored as SeltaLor.
                    if( costType == Currency.Type.Coins )
                        PlayerPrefs.SetString( "PopupState", "Coins" );
                    else
                        PlayerPrefs.SetString( "PopupState", "SeltaLor" );
                    CurrencyBar.Instance.PurchaseCurrency( costType );
                }
            }

            // Covers OK, Ad and any other result, so the final callback below also receives
            // Cancel.
            Result = PopupResult.Cancel;
        }
        else if( Result == PopupResult.OK )
        {
            AudioController.Play( "UI_CashRegister" );

            // Charges the item's own currency. For example, a 300-coin bat with 1000 coins leaves
            // 700. The purchase is then recorded and the user list saved before syncing.
            if ( reason == Reason.Equipment )
            {
                if (equipment.CostType == Currency.Type.Coins)
                    DatabaseManager.ActiveUser.Coins -= equipment.Cost;
                else
                    DatabaseManager.ActiveUser.SeltaLor -= equipment.Cost;

                DatabaseManager.ActiveUser.PurchaseEquipment(equipment.Id, equipment.Type);
                DatabaseManager.UserDb.SaveList();

                // Online, the server tracker is updated directly; offline, the full equipment
                // purchase is queued for later.
                if (DerbyNetwork.Instance.HasInternetConnection())
                    DerbyNetwork.Instance.UpdateUserTrackerData();
                else OfflineTransactionManager.Instance.AddEquipmentTransaction(equipment.Type, equipment.Id, equipment.CostType, equipment.Cost);

                // Achievements are evaluated after the purchase is recorded, so the new item
                // counts.
                AchievementsManager.Instance.EvaluatePurchaseEquipment(equipment.Type);
                AchievementsManager.Instance.CheckNewAchievements(null);
            }
            else if (reason == Reason.Consumable)
            {
                // Charges the running total, not the unit price. Three units at 50 coins cost 150
                // and add 3 to the owned count.
                if(consumable.CostType == Currency.Type.Coins)
                    DatabaseManager.ActiveUser.Coins -= currentMultiConCost;
                else
                    DatabaseManager.ActiveUser.SeltaLor -= currentMultiConCost;

                DatabaseManager.ActiveUser.AddConsumable(consumable.Id, currentConCount);
                DatabaseManager.UserDb.SaveList();
                if (DerbyNetwork.Instance.HasInternetConnection())
                    DerbyNetwork.Instance.UpdateUserTrackerData();
                else
                {
                    // Offline, only the currency change is queued, as a negative amount; the added
                    // units are kept in the saved user list.
                    if (consumable.CostType == Currency.Type.Coins)
                        OfflineTransactionManager.Instance.AddCoinTransaction(currentMultiConCost * -1);
                    else OfflineTransactionManager.Instance.AddBuckTransaction(currentMultiConCost * -1);
                }
            }
            else if(reason == Reason.ConsumableSlot)
            {
                // The slot price and currency come from tunable data, the same values
                // SetUpForConsumableSlot showed and tested.
                if (DatabaseManager.TunableDB.TunableData.ConsumableSlotCost.CostType == Currency.Type.Coins)
                    DatabaseManager.ActiveUser.Coins -= DatabaseManager.TunableDB.TunableData.ConsumableSlotCost.Amount;
                else
                    DatabaseManager.ActiveUser.SeltaLor -= DatabaseManager.TunableDB.TunableData.ConsumableSlotCost.Amount;

                // Assigned as a fixed 2 rather than incremented, so a repeat purchase still leaves
                // exactly 2 slots.
                DatabaseManager.ActiveUser.ConsumableSlotsUnlocked = 2;
                DatabaseManager.UserDb.SaveList();
                if (DerbyNetwork.Instance.HasInternetConnection())
                    DerbyNetwork.Instance.UpdateUserTrackerData();
                else OfflineTransactionManager.Instance.AddConsumableTransaction(DatabaseManager.ActiveUser.ConsumableSlotsUnlocked, DatabaseManager.TunableDB.TunableData.ConsumableSlotCost.CostType, DatabaseManager.TunableDB.TunableData.ConsumableSlotCost.Amount);
            }
            else if ( reason == Reason.Player )
            {
                // Players are always paid in SeltaLor, matching the costType that SetUpForPlayer
                // fixes.
                DatabaseManager.ActiveUser.SeltaLor -= player.Cost;
                DatabaseManager.ActiveUser.PlayersOwned.Add( player.Id );
                DatabaseManager.UserDb.SaveList();
                if(DerbyNetwork.Instance.HasInternetConnection())
                    DerbyNetwork.Instance.UpdateUserTrackerData();
                else OfflineTransactionManager.Instance.AddPlayerTransaction(player.Id, player.Cost);
            }
            else if( reason == Reason.ReplayMultiplayerRound)
            {
                // Round 1 reads ReplayRounds[0]. A Coins reward type charges coins; every other
                // type charges SeltaLor, as in the setup.
                Currency.Type currency = Currency.Type.SeltaLor;
                if(DatabaseManager.TunableDB.TunableData.DerbyMP.ReplayRounds[multiplayerRound - 1].Type == DerbyReward.eType.Coins)
                    currency = Currency.Type.Coins;
                if( currency == Currency.Type.Coins)
                    DatabaseManager.ActiveUser.Coins -= DatabaseManager.TunableDB.TunableData.DerbyMP.ReplayRounds[multiplayerRound - 1].Amount;
                else
                    DatabaseManager.ActiveUser.SeltaLor -= DatabaseManager.TunableDB.TunableData.DerbyMP.ReplayRounds[multiplayerRound - 1].Amount;
                DatabaseManager.UserDb.SaveList();
                if(DerbyNetwork.Instance.HasInternetConnection())
                    DerbyNetwork.Instance.UpdateUserTrackerData();
                else OfflineTransactionManager.Instance.AddCurrencyTransaction(currency, 
                    DatabaseManager.TunableDB.TunableData.DerbyMP.ReplayRounds[multiplayerRound - 1].Amount);
            }
        }

        // Unity delays Destroy until the end of the frame, so the callback below still runs on
        // this object.
        Close();
        callback( Result );
    }

    /// <summary>
    /// Sets up the popup to purchase the specified equipment
    /// </summary>
    public void SetUpForEquipment( ObjectPersistence.IEquipment equipment )
    {
        // Each setup overwrites reason, labels, costType and canAfford. Elements a setup does not
        // touch keep the state left by an earlier call.
        reason = Reason.Equipment;
        this.equipment = equipment;
        multiPurchaseRoot.SetActive(false);

        backing.height = HeightWithDescription;
        // A zero stat hides that stat's row; a nonzero stat shows the row with its number.
        if (equipment.Power == 0)
            NGUITools.SetActive(powerLabel.transform.parent.gameObject, false);
        else
        {
            NGUITools.SetActive(powerLabel.transform.parent.gameObject, true);
            powerLabel.text = equipment.Power.ToString();
        }

        if (equipment.Contact == 0)
            NGUITools.SetActive(contactLabel.transform.parent.gameObject, false);
        else
        {
            NGUITools.SetActive(contactLabel.transform.parent.gameObject, true);
            contactLabel.text = equipment.Contact.ToString();
        }

        // The whole stat block is hidden only when both stats are zero.
        if (equipment.Contact == 0 && equipment.Power == 0)
            statRoot.SetActive(false);
        else
            statRoot.SetActive(true);

        nameLabel.text = equipment.Name.ToUpper();
        descriptionLabel.text = equipment.Description;
        // A zero cost shows FREE! instead of formatted currency text.
        if (equipment.Cost == 0)
        {
            costLabel.text = "FREE!";
        }
        else
        {
            costLabel.text = Currency.ToString(equipment.CostType, equipment.Cost);
        }
        switch (equipment.Type)
        {
            case Types.Bat:
                break;
            case Types.Cleat:
                break;
            case Types.Glove:
                break;
        }
        itemIcon.gameObject.SetActive(true);
        consumableItem.gameObject.SetActive(false);
        playerIcon.gameObject.SetActive(false);
        itemIcon.MakePixelPerfect();
        costType = equipment.CostType;

        // Compares the balance in the item's own currency. For example, 500 coins against a
        // 600-coin cost gives false, and Run then routes OK to the currency purchase flow.
        if( costType == Currency.Type.Coins )
            canAfford = DatabaseManager.ActiveUser.Coins >= equipment.Cost;
        else //costType == Currency.Type.SeltaLor
            canAfford = DatabaseManager.ActiveUser.SeltaLor >= equipment.Cost;

        Utilities.UpdateSprite(purchaseButtonRoot, costType);

        if (equipment.IsOnSale)
        {
            saleRoot.SetActive(true);
        }
        UpdateAdButtonLabel();
    }

    public void SetUpForConsumable(ObjectPersistence.IConsumable consumable)
    {
        reason = Reason.Consumable;
        this.consumable = consumable;
        // Shifts the backing sideways. None of the other setups here resets this position.
        backing.gameObject.transform.localPosition = new Vector2(-79f, 0f);
        multiPurchaseRoot.SetActive(true);
        // Each call restarts at one unit and the unit price, including the call RefreshPopup makes
        // after an ad reward.
        multiPurchaseLabel.text = string.Format("{0}", 1);
        currentConCount = 1;
        currentMultiConCost = consumable.Cost;

        backing.height = HeightWithDescription;
        if (consumable.Power == 0)
            NGUITools.SetActive(powerLabel.transform.parent.gameObject, false);
        else
        {
            NGUITools.SetActive(powerLabel.transform.parent.gameObject, true);
            powerLabel.text = consumable.Power.ToString();
        }

        if (consumable.Contact == 0)
            NGUITools.SetActive(contactLabel.transform.parent.gameObject, false);
        else
        {
            NGUITools.SetActive(contactLabel.transform.parent.gameObject, true);
            contactLabel.text = consumable.Contact.ToString();
        }

        // For these ids the stat number is replaced by "+". It is seen only when that stat is
        // nonzero, because its row is hidden otherwise.
        if (consumable.Id == 5 || consumable.Id == 25 || consumable.Id == 9 || consumable.Id == 20)
        {
            contactLabel.text = "+";
        }
        if (consumable.Id == 6 || consumable.Id == 20)
        {
            powerLabel.text = "+";
        }
        if (consumable.Contact == 0 && consumable.Power == 0)
            statRoot.SetActive(false);
        else
            statRoot.SetActive(true);

        nameLabel.text = consumable.Name.ToUpper();
        descriptionLabel.text = consumable.Description;

        costLabel.text = Currency.ToString(consumable.CostType, consumable.Cost);

        itemIcon.gameObject.SetActive(false);
        SetUpConsumableSprites(consumable);
        consumableItem.gameObject.SetActive(true);
        playerIcon.gameObject.SetActive(false);
        costType = consumable.CostType;

        // Tests the single-unit price, matching the quantity of one set above; the quantity
        // handlers retest against the running total.
        if( costType == Currency.Type.Coins )
            canAfford = DatabaseManager.ActiveUser.Coins >= consumable.Cost;
        else //costType == Currency.Type.SeltaLor
            canAfford = DatabaseManager.ActiveUser.SeltaLor >= consumable.Cost;

        Utilities.UpdateSprite(purchaseButtonRoot, consumable.CostType);

        if (consumable.IsOnSale)
        {
            saleRoot.SetActive(true);
        }
        UpdateAdButtonLabel();
    }

    /// <summary>
    /// Shows the amount AdManager defines for the popup's currency, which is the same amount
    /// GiveReward credits.
    /// </summary>
    private void UpdateAdButtonLabel()
    {
        bool isCoins = costType == Currency.Type.Coins;
        int adRewardOfInterest = isCoins ? AdManager.adRewardCoins : AdManager.adRewardSeltaLor;

        string adButtonCopy = "WATCH A VIDEO TO EARN " + adRewardOfInterest + (isCoins ? " [coin]" : " [buck]");
        adButtonLabel.text = adButtonCopy;
    }

    private void SetUpConsumableSprites(ObjectPersistence.IConsumable consumable)
    {
        // Every type except Passive gets the fillable sprite on a Blue badge. A Passive with no
        // duration type shows the full-game sprite and leaves the badge name unchanged. A Passive
        // with a duration gets the fillable sprite on an Orange badge.
        bool isOneTime = true;
        if(consumable.Type == ObjectPersistence.ConsumableStore.eType.Passive)
        {
            isOneTime = false;
        }
        consumableIcon.spriteName = consumable.IconName;
        if(isOneTime)
        {
            consumableFillableSprite.gameObject.SetActive(true);
            consumableBadgeBacking.spriteName = "Blue";
            consumableFullGameSprite.gameObject.SetActive(false);
        }
        else
        {
            if(consumable.DurationType == ObjectPersistence.ConsumableStore.eDurationType.None)
            {
                consumableFillableSprite.gameObject.SetActive(false);
                consumableFullGameSprite.gameObject.SetActive(true);
            }
            else
            {
                consumableFillableSprite.gameObject.SetActive(true);
                consumableBadgeBacking.spriteName = "Orange";
                consumableFullGameSprite.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Handles incrementing.
    /// </summary>    
    public void OnIncrementClicked()
    {
        // Caps the quantity plus the units already owned below 9. For example, with 3 owned, the
        // quantity can rise to 6, but at 6 the sum reaches 9 and clicks are ignored. With 9 owned,
        // the quantity stays at 1.
        if (currentConCount + DatabaseManager.ActiveUser.NumConsumablesOwned(consumable.Id) < 9)
        {
            AudioController.Play("UI_Click");
            currentConCount++;
            // The total grows by one unit price per click, so it always equals quantity times
            // Cost.
            currentMultiConCost += consumable.Cost;
            multiPurchaseLabel.text = string.Format("{0}", currentConCount);
            costLabel.text = Currency.ToString(consumable.CostType, currentMultiConCost);
            // Affordability is retested against the new total, so a larger quantity can flip the
            // purchase button's outcome.
            if (costType == Currency.Type.Coins )
                canAfford = DatabaseManager.ActiveUser.Coins >= currentMultiConCost;
            else //costType == Currency.Type.SeltaLor
                canAfford = DatabaseManager.ActiveUser.SeltaLor >= currentMultiConCost;

            Utilities.UpdateSprite(purchaseButtonRoot, consumable.CostType);
            purchaseButtonLabel.text = "PURCHASE";

            descriptionLabel.text = consumable.Description;
        }
    }

    /// <summary>
    /// Handles decrementing.
    /// </summary>
    public void OnDecrementClicked()
    {
        // The quantity never drops below 1, so the total never drops below one unit price.
        if (currentConCount >= 2)
        {
            AudioController.Play("UI_Click");
            currentConCount--;
            currentMultiConCost -= consumable.Cost;
            multiPurchaseLabel.text = string.Format("{0}", currentConCount);
            costLabel.text = Currency.ToString(consumable.CostType, currentMultiConCost);
            if(costType == Currency.Type.Coins)
                canAfford = DatabaseManager.ActiveUser.Coins >= currentMultiConCost;
            else //costType == Currency.Type.SeltaLor
                canAfford = DatabaseManager.ActiveUser.SeltaLor >= currentMultiConCost;

            Utilities.UpdateSprite(purchaseButtonRoot, consumable.CostType);
            purchaseButtonLabel.text = "PURCHASE";

            descriptionLabel.text = consumable.Description;
        }
    }

    /// <summary>
    /// No item object is needed: the title and description come from localization keys, and the
    /// price comes from tunable data.
    /// </summary>
    public void SetUpForConsumableSlot()
    {
        reason = Reason.ConsumableSlot;
        multiPurchaseRoot.SetActive(false);

        backing.height = HeightWithDescription;
        statRoot.SetActive(false);

        nameLabel.text = Localization.instance.Get("$PurchasePopup_ActiveSlotTitle").ToUpper();
        descriptionLabel.text = Localization.instance.Get("$PurchasePopup_ActiveSlotDesc");

        costLabel.text = Currency.ToString(DatabaseManager.TunableDB.TunableData.ConsumableSlotCost.CostType, DatabaseManager.TunableDB.TunableData.ConsumableSlotCost.Amount);

        itemIcon.gameObject.SetActive(false);
        genericIcon.gameObject.SetActive(true);
        playerIcon.gameObject.SetActive(false);
        // costType is taken from the tunable slot cost, so the ad reward and affordability test
        // follow that currency.
        costType = DatabaseManager.TunableDB.TunableData.ConsumableSlotCost.CostType;

        if (costType == Currency.Type.Coins)
            canAfford = DatabaseManager.ActiveUser.Coins >= DatabaseManager.TunableDB.TunableData.ConsumableSlotCost.Amount;
        else //costType == Currency.Type.SeltaLor
            canAfford = DatabaseManager.ActiveUser.SeltaLor >= DatabaseManager.TunableDB.TunableData.ConsumableSlotCost.Amount;

        Utilities.UpdateSprite(purchaseButtonRoot, costType);
        UpdateAdButtonLabel();
    }

    public void SetUpForTicket()
    {

    }

    /// <summary>
    /// Sets up the popup to purchase the specified player.
    /// </summary>
    public void SetUpForPlayer( ObjectPersistence.Player player )
    {
        // The purchase button reads SIGN, and the cost is always SeltaLor whatever the player data
        // holds.
        reason = Reason.Player;
        this.player = player;

        backing.height = HeightWithoutDescription;
        statRoot.SetActive(false);

        nameLabel.text          = player.Name.ToUpper();
        descriptionLabel.text   = player.Description;
        costLabel.text          = Currency.ToString( Currency.Type.SeltaLor, player.Cost );

        itemIcon.gameObject.SetActive(false);
        genericIcon.gameObject.SetActive(false);
        playerIcon.gameObject.SetActive(true);
        // Both textures come from the current PlayerModelOverlay model, not from the player
        // argument.
        playerIcon.mainTexture = PlayerModelOverlay.PlayerModel.UIHeadSprite;
        teamIcon.mainTexture   = PlayerModelOverlay.PlayerModel.UITeamSprite;
        costType                = Currency.Type.SeltaLor;
        canAfford               = DatabaseManager.ActiveUser.SeltaLor >= player.Cost;

        Utilities.UpdateSprite( purchaseButtonRoot, costType );
        purchaseButtonLabel.text = "SIGN";
        UpdateAdButtonLabel();
    }

    /// <summary>
    /// Reapplies the overlay textures, for example after the model changes, skipping either
    /// reference when it is null.
    /// </summary>
    public void RefreshPlayerPopup()
    {
        if( playerIcon != null )
        {
            playerIcon.mainTexture = PlayerModelOverlay.PlayerModel.UIHeadSprite;
        }
        if( teamIcon != null )
        {
            teamIcon.mainTexture = PlayerModelOverlay.PlayerModel.UITeamSprite;
        }
    }

    public void SetUpForReplayMultiplayerRound( int round )
    {
        reason = Reason.ReplayMultiplayerRound;
        multiplayerRound = round;

        backing.height = HeightWithDescription;
        statRoot.SetActive(false);

        // Rounds 1 to 4 get their own titles; any other value leaves the previous name text.
        switch (round)
        {
            case 1:
                nameLabel.text = Localization.instance.Get("$PurchasePopup_ReplayRound1Title").ToUpper();
                break;
            case 2:
                nameLabel.text = Localization.instance.Get("$PurchasePopup_ReplayRound2Title").ToUpper();
                break;
            case 3:
                nameLabel.text = Localization.instance.Get("$PurchasePopup_ReplayRound3Title").ToUpper();
                break;
            case 4:
                nameLabel.text = Localization.instance.Get("$PurchasePopup_ReplayFinalRoundTitle").ToUpper();
                break;
        }
        descriptionLabel.text = Localization.instance.Get("$PurchasePopup_ReplayRoundDesc");

        // Defaults to SeltaLor and switches to Coins only when the tunable entry for this round
        // has the Coins type.
        costType = Currency.Type.SeltaLor;
        if(DatabaseManager.TunableDB.TunableData.DerbyMP.ReplayRounds[round - 1].Type == DerbyReward.eType.Coins)
            costType = Currency.Type.Coins;
        costLabel.text = Currency.ToString( costType,
                                            DatabaseManager.TunableDB.TunableData.DerbyMP.ReplayRounds[round - 1].Amount);

        itemIcon.gameObject.SetActive(false);
        genericIcon.gameObject.SetActive(true);
        if( costType == Currency.Type.Coins )
            canAfford = DatabaseManager.ActiveUser.Coins >= DatabaseManager.TunableDB.TunableData.DerbyMP.ReplayRounds[round - 1].Amount;
        else //costType == Currency.Type.SeltaLor
            canAfford = DatabaseManager.ActiveUser.SeltaLor >= DatabaseManager.TunableDB.TunableData.DerbyMP.ReplayRounds[round - 1].Amount;

        Utilities.UpdateSprite( purchaseButtonRoot, costType );
        // The purchase button text comes from a localization key rather than a fixed word.
        purchaseButtonLabel.text = Localization.instance.Get("$PurchasePopup_GetBucks");
        UpdateAdButtonLabel();
    }

    /// <summary>
    /// Sets up the popup to purchase the specified quest group.
    /// </summary>
    public void SetUpForSkipObjective( ObjectPersistence.ObjectiveDataGroup objective )
    {
        // Run has no SkipObjective branch, so OK here closes the popup and reports the result
        // without charging.
        reason = Reason.SkipObjective;
        this.objective = objective;

        backing.height = HeightWithoutDescription;
        statRoot.SetActive(false);

        nameLabel.text = string.Format(Localization.instance.Get("$PurchasePopup_SkipObjectiveTitle"), objective.Title.ToUpper());

        descriptionLabel.text = "Pay to skip this objective.";
        multiPurchaseRoot.SetActive(false);

        // Price and currency come from the objective itself and are shown with the same Currency
        // formatter as the other setups.
        costType    = objective.SkipCostType;
        int cost   = objective.SkipCost;
        costLabel.text = Currency.ToString( costType, cost );

        itemIcon.gameObject.SetActive(false);
        genericIcon.gameObject.SetActive(true);
        if( costType == Currency.Type.Coins )
            canAfford = DatabaseManager.ActiveUser.Coins >= cost;
        else //costType == Currency.Type.SeltaLor
            canAfford = DatabaseManager.ActiveUser.SeltaLor >= cost;

        Utilities.UpdateSprite( purchaseButtonRoot, costType );
        UpdateAdButtonLabel();
    }
    private IEnumerator GiveReward()
    {
        // Waits 1.5 seconds after the video reports success before crediting anything.
        yield return new WaitForSeconds(1.5f);
        
        // The reward goes to whichever currency the popup is priced in, and the amount matches the
        // ad button text.
        if (costType == Currency.Type.Coins)
        {
            DatabaseManager.ActiveUser.Coins += AdManager.adRewardCoins;
        }
        else if (costType == Currency.Type.SeltaLor)
        {
            DatabaseManager.ActiveUser.SeltaLor += AdManager.adRewardSeltaLor;
        }

        string copy = Localization.instance.Get("$Video_Ad_Reward");
        ModalPopup popup = PopupFactory.CreateModalPopup(copy, "Reward Received!", new Vector2(200, 200), PopupButtons.OK);
        popup.GetResult((PopupResult result) =>
        {
            popup.Close();
        });
        // The tracker update is sent directly here, without the connection check Run uses.
        DerbyNetwork.Instance.UpdateUserTrackerData();
        // Rebuilds the popup so canAfford reflects the new balance; a consumable purchase returns
        // to quantity 1.
        RefreshPopup();
    }

    /// <summary>
    /// Repeats the setup that matches reason, using the stored argument. Cases whose argument is
    /// null are skipped, and the slot and replay cases rebuild from tunable data.
    /// </summary>
    private void RefreshPopup()
    {
        if (reason == Reason.Consumable && consumable != null)
        {
            SetUpForConsumable(consumable);
        }
        else if (reason == Reason.ConsumableSlot)
        {
            SetUpForConsumableSlot();
        }
        else if (reason == Reason.Equipment && equipment != null)
        {
            SetUpForEquipment(equipment);
        }
        else if (reason == Reason.Player && player != null)
        {
            SetUpForPlayer(player);
        }
        else if (reason == Reason.ReplayMultiplayerRound)
        {
            SetUpForReplayMultiplayerRound(multiplayerRound);
        }
        else if (reason == Reason.SkipObjective && objective != null)
        {
            SetUpForSkipObjective(objective);
        }
        else if (reason == Reason.Ticket)
        {
            SetUpForTicket();
        }
    }


    public void OnAdButtonClicked()
    {
        // Shows a video only when one is ready; otherwise the no-ads popup appears and nothing is
        // granted.
        if (AdManager.IsRewardedVideoAvailable(string.Empty))
        {
            AdManager.ShowRewardVideo(RewardVideoCallback, string.Empty);
        }
        else
        {
            AdManager.DisplayNoAdsAvailablePopup();
        }
    }

    /// <summary>
    /// Success starts the delayed reward; failure shows the no-ads popup and leaves Result
    /// untouched.
    /// </summary>
    private void RewardVideoCallback(bool success)
    {
        if (success)
        {
            StartCoroutine(GiveReward());
        }
        else
        {
            AdManager.DisplayNoAdsAvailablePopup();
        }

    }

    /// <summary>
    /// Sets the popup result.
    /// </summary>
    public void OnButtonClicked()
    {
        // Copies the PopupResult stored on the PopupButton component of the button just pressed,
        // which ends Run's wait when it is not None.
        Result = ButtonInputMonitor.Instance.CurrentButton.GetComponent<PopupButton>().Result;
    }

    #endregion
}
