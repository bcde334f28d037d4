/*
 * Shows a player's details and one set of action buttons chosen by whether the player is owned,
 * can be unlocked or can be bought. Show stores currentDisplayedPlayer, which every button handler
 * reads, so it must run before them. Each handler changes user data through ShardManager or
 * DatabaseManager, saves, and disables the buttons while an effect animation plays. Its completion
 * callback then calls Show again to refresh the popup and raises OnPlayerChange so listeners can
 * redraw the affected players.
 */
using System;
using CYVERA.Analytics;
using ObjectPersistence;
using UnityEngine;

public class PlayerInfoPopup : MonoBehaviour
{
    #region Fields
    public event Action<Player> OnPlayerChange;

    [SerializeField] PlayerButtonCard playerCard;
    [SerializeField] SaleBlock saleBanner;

    [Header("EFX")]
    [SerializeField] Animator efxAnimator;
    [SerializeField] UILabel efxLabel;

    [Header("Player Data")]
    [SerializeField] UILabel playerName;
    [SerializeField] RarityBanner rarityBanner;
    [SerializeField] UILabel handednessLabel;
    [SerializeField] UILabel descriptionLabel;
    [SerializeField] UILabel heightWeightLabel;
    [SerializeField] UILabel debutLabel;
    [SerializeField] UILabel birthLabel;

    [Header("Buttons")]
    [SerializeField] UIButton closeButton;
    [SerializeField] UIButton buyButton;
    [SerializeField] UIButton equipButton;
    [SerializeField] UIButton upgradeButton;
    [SerializeField] UIButton unlockButton;
    [SerializeField] UIButton infoButton;
    [SerializeField] UILabel equippedLabel;
    [SerializeField] UILabel buckBuyAmountLabel;
    [SerializeField] UILabel coinUpgradeAmountLabel;

    Player currentDisplayedPlayer;
    #endregion

    #region NGUI Unity Methods

    public void Show(Player playerData) {
        currentDisplayedPlayer = playerData;
        playerCard.SetPlayerData(playerData);
        
        // Classic players show only their name; others add the year, as in "Name (1998)".
        if (playerData.IsClassic) {
            playerName.text = playerData.Name;
        } else {
            playerName.text = string.Format("{0} ({1})", playerData.Name, playerData.YearString);
        }
        
        rarityBanner.SetRarity(playerData.Rarity);
        // The handedness text is uppercased, so "Right" becomes "BATS RIGHT".
        handednessLabel.text = string.Format("BATS {0}", playerData.Handedness.ToUpper());
        descriptionLabel.text = playerData.Description;
        heightWeightLabel.text = string.Format("{0} / {1} LBS", playerData.HeightString(), playerData.Weight);
        debutLabel.text = playerData.DebutString();
        birthLabel.text = string.Format("{0} / {1}", playerData.BirthPlace, playerData.BirthdateString());
        NGUITools.SetActive(this.gameObject, true);
        // Buttons and banner are set after activation, and they are recomputed on every Show; this
        // is how handlers refresh the popup.
        SetButtons(playerData);
        SetSaleBanner(playerData);
    }

    private void SetSaleBanner(Player playerData) {
        // Hidden first, so a player matching neither case shows no banner.
        saleBanner.Hide();
        // The limited offer banner needs an active offer on a player not yet unlocked; any other
        // player falls through to the sale check.
        if (playerData.IsLTO && playerData.LTOActive && !ShardManager.Instance.IsPlayerUnlocked(playerData.Id)) {
            saleBanner.ShowSaleData(playerData.GetLTOMinutesRemaining(), "LIMITED OFFER");
        } else if (playerData.IsOnSale) {
        
            ShardData dataShard = ShardManager.Instance.GetShardByTypeAndId(ShardData.ShardType.Player, playerData.Id);
            bool isOwned = ShardManager.Instance.IsItemOwned(dataShard);
            // True only for a level 0 shard whose held shards cover the upgrade cost, e.g. needing
            // 10 with 12 held; such a player gets no sale banner, and neither does an owned one.
            bool canBeUpgraded = dataShard != null && dataShard.Level == 0 && ShardManager.Instance.ShardsNeededForUpgrade(dataShard) <= dataShard.Shards;
            if(!isOwned && !canBeUpgraded)
                saleBanner.ShowSaleData(playerData.Sale.TimeRemaining, "ON SALE!");
        }
    }

    /// <summary>
    /// Blocks repeated taps while an animation plays; infoButton is not touched. Show, via
    /// SetButtons, re-enables what applies.
    /// </summary>
    private void DisableButtons() {
        closeButton.isEnabled = false;
        buyButton.isEnabled = false;
        equipButton.isEnabled = false;
        upgradeButton.isEnabled = false;
        unlockButton.isEnabled = false;
    }

    /// <summary>
    /// Hides every action button first; exactly one branch below then chooses what to show.
    /// Priority runs owned, then unlockable, then purchasable, then info only.
    /// </summary>
    private void SetButtons(Player playerData) {
        NGUITools.SetActive(buyButton.gameObject, false);
        NGUITools.SetActive(equipButton.gameObject, false);
        NGUITools.SetActive(upgradeButton.gameObject, false);
        NGUITools.SetActive(unlockButton.gameObject, false);
        NGUITools.SetActive(infoButton.gameObject, false);
        // Re-enables close after DisableButtons.
        closeButton.isEnabled = true;

        if (ShardManager.Instance.IsPlayerUnlocked(playerData.Id)) {
            //Player is owned, buttons for that
            NGUITools.SetActive(equipButton.gameObject, true);
            // The player already in use gets a disabled equip button labeled "AT BAT".
            if (playerData.Id != DatabaseManager.ActiveUser.PlayerUsed) {
                equipButton.isEnabled = true;
                equippedLabel.text = "SELECT PLAYER";
            } else {
                equipButton.isEnabled = false;
                equippedLabel.text = "AT BAT";
            }

            if (ShardManager.Instance.UpgradeAvailable(ShardData.ShardType.Player, playerData.Id)) {
                NGUITools.SetActive(upgradeButton.gameObject, true);
                upgradeButton.isEnabled = true;
                // "n0" gives grouped digits with no decimals, e.g. 12500 shows as "12,500" under
                // an English culture.
                coinUpgradeAmountLabel.text = ShardManager.Instance.UpgradeCost(ShardData.ShardType.Player, playerData.Id).ToString("n0");
            }
        } else if (ShardManager.Instance.IsUnlockAvailable(ShardData.ShardType.Player, playerData.Id)) {
            NGUITools.SetActive(unlockButton.gameObject, true);
            unlockButton.isEnabled = true;
        } else if (playerData.IsPurchaseable) {

            //check if lto expired
            if (playerData.IsLTO && !playerData.LTOActive) {
                NGUITools.SetActive(infoButton.gameObject, true);
                return;
            }
            
            NGUITools.SetActive(buyButton.gameObject, true);
            buyButton.isEnabled = true;
            buckBuyAmountLabel.text = playerData.Cost.ToString("n0");
        } else {
            NGUITools.SetActive(infoButton.gameObject, true);
        }
    }

    public void Hide() {
        NGUITools.SetActive(this.gameObject, false);
    }

    private void FirePlayerChangeEvent() {
        FirePlayerChangeEvent(currentDisplayedPlayer);
    }

    /// <summary>
    /// Raised without subscribers does nothing; the overload without a parameter sends the
    /// displayed player.
    /// </summary>
    private void FirePlayerChangeEvent(Player player) {
        if (OnPlayerChange != null) {
            OnPlayerChange(player);
        }
    }

    /// <summary>
    /// Equip is acted on only if the player is unlocked; otherwise the popup is redrawn from
    /// current data and listeners are told to refresh.
    /// </summary>
    public void EquipPlayer() {
        //If they own the player
        if (ShardManager.Instance.IsPlayerUnlocked(currentDisplayedPlayer.Id)) {
            DatabaseManager.ActiveUser.PlayerUsed = currentDisplayedPlayer.Id;
            DatabaseManager.UserDb.SaveList();
            // Switching to PlayerHub waits for the model overlay's callback.
            PlayerModelOverlay.ShowPlayer(currentDisplayedPlayer.Id, () => ScreenManager.ShowScreen("PlayerHub", false));
            AnalyticsManager.LogPlayerEquipped(currentDisplayedPlayer.Id, currentDisplayedPlayer.Name);
        } else {
            Show(currentDisplayedPlayer);
            FirePlayerChangeEvent();
        }
    }

    public void PurchasePlayer() {
        // Equal balance is enough: 500 held against a cost of 500 buys the player and leaves 0.
        if (DatabaseManager.ActiveUser.SeltaLor >= currentDisplayedPlayer.Cost) {
            ShardManager.Instance.PurchaseItem(ShardData.ShardType.Player, currentDisplayedPlayer.Rarity,
                currentDisplayedPlayer.Id);
            //unlock uniform for purcahsed player as well
            DatabaseManager.ActiveUser.UnlockDefaultUniformForPlayer(currentDisplayedPlayer);

            // The previously used player is read before PlayerUsed is overwritten, so listeners
            // can also redraw that player once the animation ends.
            Player lastActivePlayer = DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed);
            DatabaseManager.ActiveUser.PlayerUsed = currentDisplayedPlayer.Id;
            PlayerModelOverlay.ShowPlayer(currentDisplayedPlayer.Id);
            
            // Currency is deducted before the save below, so both changes are written together.
            DatabaseManager.ActiveUser.SeltaLor -= currentDisplayedPlayer.Cost;
            DatabaseManager.UserDb.SaveList();
            // The tracker update is only sent while a connection is present.
            if (DerbyNetwork.Instance.HasInternetConnection()) {
                DerbyNetwork.Instance.UpdateUserTrackerData();
            }
            DisableButtons();
            ShowAnimation("Purchased!", () => {
                Show(currentDisplayedPlayer);
                FirePlayerChangeEvent();
                if (lastActivePlayer != null) {
                    FirePlayerChangeEvent(lastActivePlayer);
                }
            });

            // Logged right away, without waiting for the animation.
            AnalyticsManager.LogPlayerPurchase(currentDisplayedPlayer.Cost, currentDisplayedPlayer.Name, currentDisplayedPlayer.Id);
        } else {
            PopupFactory.ShowCurrencyError(Currency.Type.SeltaLor, () => {
            });
        }
    }

    public void UpgradePlayer() {
        // A false result is reported as a coin shortage.
        bool result = ShardManager.Instance.UpradeItem(ShardData.ShardType.Player, currentDisplayedPlayer.Id);
        if (result) {
            DisableButtons();
            ShowAnimation("Level Up!", () => {
                Show(currentDisplayedPlayer);
                FirePlayerChangeEvent();
            });
        } else {
            PopupFactory.ShowCurrencyError(Currency.Type.Coins, () => {
            });
        }
    }

    public void UnlockPlayer() {
        bool result = ShardManager.Instance.UnlockItem(ShardData.ShardType.Player,
            currentDisplayedPlayer.Rarity,
            currentDisplayedPlayer.Id);
        // The default uniform is unlocked only on success, yet the save, animation and refresh
        // below run either way.
        if (result) {
            //unlock uniform for purcahsed player as well
            DatabaseManager.ActiveUser.UnlockDefaultUniformForPlayer(currentDisplayedPlayer);
        }

        DatabaseManager.UserDb.SaveList();
        if (DerbyNetwork.Instance.HasInternetConnection()) {
            DerbyNetwork.Instance.UpdateUserTrackerData();
        }

        DisableButtons();
        ShowAnimation("Unlocked!", () => {
            // During the tutorial, the newly unlocked player is also made the active one.
            if (OnboardingFlowManager.Instance.IsInTutorialMode) {
                DatabaseManager.ActiveUser.PlayerUsed = currentDisplayedPlayer.Id;
                PlayerModelOverlay.ShowPlayer(currentDisplayedPlayer.Id);
            }
            Show(currentDisplayedPlayer);
            FirePlayerChangeEvent();
        });
    }

    public void OnInfoClick() {
        string title = Localization.instance.Get("$PlayerSelect_PlayerUnavailable"); 
        string message = String.Empty; 
        
        // Classic takes priority over limited offer when choosing the message.
        if (currentDisplayedPlayer.IsClassic) {
            message = Localization.instance.Get("$PlayerSelect_ClassicUnavailable");
        } else if (currentDisplayedPlayer.IsLTO) {
            message = Localization.instance.Get("$PlayerSelect_LTOUnavailable");
        } else {
            message = Localization.instance.Get("$PlayerSelect_GenericUnavailable");
        }
   
        ModalPopup popup = PopupFactory.CreateModalPopup(message, title, PopupButtons.OK);

        popup.GetResult(result => {
            popup.Close();
        });
    }

    private void ShowAnimation(string labelMessage, Action animCompleteCallback = null) {
        // The label is set before the trigger, so the effect shows this text; the callback is
        // handed to MessageAnimationTrigger along with the trigger name.
        efxLabel.text = labelMessage;
        efxAnimator.GetComponent<MessageAnimationTrigger>().TriggerAnimation("ShowMessageEffects", animCompleteCallback);
    }

    #endregion
}
