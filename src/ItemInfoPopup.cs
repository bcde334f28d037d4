/*
 * Popup for one item of three kinds, equipment, boost or uniform, showing its card, labels and the
 * buttons that fit the user's ownership and shard state. Each Show method first calls Clear, so at
 * most one of the three current fields is set, and the button handlers use that field to decide
 * what to act on. After an action, SaveAndRefresh saves the user, shows the same item again and
 * raises the change event for its kind, so listeners get the item with its new state.
 */
using System;
using UnityEngine;

using ObjectPersistence;

public class ItemInfoPopup : MonoBehaviour
{
    /// <summary>
    /// Raised by Close only; HideImmediate hides without raising it.
    /// </summary>
    public event Action OnHide;
    public event Action<IEquipment> OnEquipmentChange;
    public event Action<IConsumable> OnBoostChange;
    public event Action<UniformData> OnUniformChange;

    [Header("Cards")]
    [SerializeField] EquipmentCard equipmentCard;
    [SerializeField] BoostCard boostCard;
    [SerializeField] JerseyItemCard uniformCard;
    [SerializeField] SaleBlock saleBanner;

    [Header("Item Data")]
    [SerializeField] UILabel nameLabel;
    [SerializeField] UILabel descriptionLabel;
    [SerializeField] UILabel statsLabel;

    [Header("Buttons")]
    [SerializeField] UIButton buyButton;
    [SerializeField] UIButton equipButton;
    [SerializeField] UIButton upgradeButton;
    [SerializeField] UIButton unlockButton;
    [SerializeField] UILabel equippedLabel;
    [SerializeField] UILabel buyAmountLabel;
    [SerializeField] UILabel upgradeAmountLabel;

    /// <summary>
    /// At most one of these three is non-null after any Show method; they decide which branch each
    /// button handler takes.
    /// </summary>
    IEquipment currentEquipment;
    IConsumable currentBoost;
    UniformData currentUniform;

    public void ShowEquipment(IEquipment equipment)
    {
        // Clear hides every card and button first, so only those chosen below end up visible.
        Clear();
        currentEquipment = equipment;
        ShardData.ShardType shardType = ShardManager.EquipmentToShardTypeConversion(equipment.Type);

        equipmentCard.SetEquipmentData(equipment);
        NGUITools.SetActive(equipmentCard.gameObject, true);
        nameLabel.text = equipment.Name.ToUpper();
        descriptionLabel.text = equipment.Description;
        // Power and contact come from the shard manager, so they reflect the item's upgrade level.
        statsLabel.text = string.Format("POWER {0} / CONTACT {1}", ShardManager.Instance.GetEquipmentPower(equipment), ShardManager.Instance.GetEquipmentContact(equipment));

        // Owned equipment gets Equip, plus Upgrade when the shard manager allows it. Unowned
        // equipment gets Unlock when available, otherwise Buy unless the item is promo only, in
        // which case no action button shows.
        if (DatabaseManager.ActiveUser.OwnsEquipment(equipment))
        {
            ShowEquipButton(DatabaseManager.ActiveUser.IsUsingEquipment(equipment));
            if (ShardManager.Instance.UpgradeAvailable(shardType, equipment.Id))
            {
                NGUITools.SetActive(upgradeButton.gameObject, true);
                // The "n0" format prints the cost with group separators and no decimals.
                upgradeAmountLabel.text = ShardManager.Instance.UpgradeCost(shardType, equipment.Id).ToString("n0");
            }
        }
        else if (ShardManager.Instance.IsUnlockAvailable(shardType, equipment.Id))
        {
            NGUITools.SetActive(unlockButton.gameObject, true);
        }
        else if (!equipment.PromoOnly)
        {
            ShowBuyButton(equipment.CostType, equipment.Cost, equipment.IsOnSale);
        }
        NGUITools.SetActive(gameObject, true);
    }

    public void ShowBoost(IConsumable boost)
    {
        Clear();
        currentBoost = boost;

        // The second argument marks passive boosts; the card is built from the same boost data as
        // the labels.
        boostCard.SetConsumableData(boost, boost.Type == ConsumableStore.eType.Passive, true);
        NGUITools.SetActive(boostCard.gameObject, true);
        nameLabel.text = boost.Name.ToUpper();
        descriptionLabel.text = boost.Description;
        // Boosts show the owned count where equipment shows power and contact.
        statsLabel.text = string.Format("OWNED {0}", DatabaseManager.ActiveUser.NumConsumablesOwned(boost.Id));

        // Unlike equipment, Buy is shown whether or not the boost is owned; Equip appears only
        // when at least one is owned.
        if (DatabaseManager.ActiveUser.IsConsumableOwned(boost.Id))
        {
            ShowEquipButton(DatabaseManager.ActiveUser.IsUsingConsumable(boost));
        }
        ShowBuyButton(boost.CostType, boost.Cost, boost.IsOnSale);
        NGUITools.SetActive(gameObject, true);
    }

    public void ShowUniform(UniformData uniform)
    {
        Clear();
        currentUniform = uniform;

        uniformCard.SetJerseyData(uniform);
        NGUITools.SetActive(uniformCard.gameObject, true);
        nameLabel.text = uniform.ShortName;
        // Uniforms have no description or stats, so both labels are blanked.
        descriptionLabel.text = string.Empty;
        statsLabel.text = string.Empty;

        // Uniforms never get Buy or Upgrade: only Equip when owned, or Unlock when the shard
        // manager offers it.
        if (DatabaseManager.ActiveUser.OwnsUniform(uniform))
        {
            // The uniform counts as equipped when the active uniform Matches it.
            ShowEquipButton(DatabaseManager.ActiveUser.GetActiveUniform().Matches(uniform));
        }
        else if (ShardManager.Instance.IsUnlockAvailable(ShardData.ShardType.Uniform, uniform.id))
        {
            NGUITools.SetActive(unlockButton.gameObject, true);
        }
        NGUITools.SetActive(gameObject, true);
    }

    public void HideImmediate()
    {
        NGUITools.SetActive(gameObject, false);
    }

    public void Close()
    {
        HideImmediate();
        if (OnHide != null)
        {
            OnHide();
        }
    }

    /// <summary>
    /// Resets the current item and hides all cards, buttons and the sale banner. Labels are left
    /// alone because every Show method sets them again.
    /// </summary>
    void Clear()
    {
        currentEquipment = null;
        currentBoost = null;
        currentUniform = null;
        NGUITools.SetActive(equipmentCard.gameObject, false);
        NGUITools.SetActive(boostCard.gameObject, false);
        NGUITools.SetActive(uniformCard.gameObject, false);
        NGUITools.SetActive(buyButton.gameObject, false);
        NGUITools.SetActive(equipButton.gameObject, false);
        NGUITools.SetActive(upgradeButton.gameObject, false);
        NGUITools.SetActive(unlockButton.gameObject, false);
        saleBanner.Hide();
    }

    /// <summary>
    /// An equipped item keeps the button visible but disabled, labelled EQUIPPED.
    /// </summary>
    void ShowEquipButton(bool equipped)
    {
        NGUITools.SetActive(equipButton.gameObject, true);
        equipButton.isEnabled = !equipped;
        equippedLabel.text = equipped ? "EQUIPPED" : "EQUIP";
    }

    /// <summary>
    /// The sale banner appears only for items on sale; otherwise it stays hidden from Clear.
    /// </summary>
    void ShowBuyButton(Currency.Type costType, int cost, bool onSale)
    {
        NGUITools.SetActive(buyButton.gameObject, true);
        buyAmountLabel.text = Currency.ToString(costType, cost);
        if (onSale)
        {
            saleBanner.ShowSaleData();
        }
    }

    //--------------------------------------------------------------------------------------------------------
    // BUTTON CLICKS
    public void EquipItem()
    {
        // Acts on whichever item is current; with none, only the save and refresh run.
        if (currentEquipment != null)
        {
            DatabaseManager.ActiveUser.SetEquipment(currentEquipment);
        }
        else if (currentBoost != null)
        {
            DatabaseManager.ActiveUser.SetConsumableUsed(currentBoost.Id);
        }
        else if (currentUniform != null)
        {
            DatabaseManager.ActiveUser.SetActiveUniform(currentUniform);
        }
        SaveAndRefresh();
    }

    public void PurchaseItem()
    {
        // Buy is shown only from ShowEquipment and ShowBoost, so the cost comes from equipment
        // when set and otherwise from the boost.
        Currency.Type costType = currentEquipment != null ? currentEquipment.CostType : currentBoost.CostType;
        int cost = currentEquipment != null ? currentEquipment.Cost : currentBoost.Cost;
        // Any cost type other than Coins is checked against SeltaLor.
        int balance = costType == Currency.Type.Coins ? DatabaseManager.ActiveUser.Coins : DatabaseManager.ActiveUser.SeltaLor;
        // With too little currency, the error popup shows and nothing is bought or saved; for
        // example, a 500 coin item with 300 coins stops here.
        if (balance < cost)
        {
            Market.ShowCurrencyError(costType, () => { });
            return;
        }

        if (currentEquipment != null)
        {
            // The shard manager records the purchase only when the user-side purchase reports
            // success.
            if (DatabaseManager.ActiveUser.PurchaseEquipment(currentEquipment.Id, currentEquipment.Type))
                ShardManager.Instance.PurchaseItem(ShardManager.EquipmentToShardTypeConversion(currentEquipment.Type), currentEquipment.Rarity, currentEquipment.Id);
        }
        else
        {
            DatabaseManager.ActiveUser.PurchaseConsumable(currentBoost.Id);
        }
        AudioController.Play("UI_CashRegister");
        SaveAndRefresh();
    }

    public void UpgradeItem()
    {
        // A failed upgrade is shown as a shortage of coins.
        if (ShardManager.Instance.UpradeItem(ShardManager.EquipmentToShardTypeConversion(currentEquipment.Type), currentEquipment.Id))
        {
            SaveAndRefresh();
        }
        else
        {
            Market.ShowCurrencyError(Currency.Type.Coins, () => { });
        }
    }

    /// <summary>
    /// Boosts have no unlock path; with a boost current this only saves and refreshes.
    /// </summary>
    public void UnlockItem()
    {
        if (currentEquipment != null)
        {
            ShardManager.Instance.UnlockItem(ShardManager.EquipmentToShardTypeConversion(currentEquipment.Type), currentEquipment.Rarity, currentEquipment.Id);
        }
        else if (currentUniform != null)
        {
            ShardManager.Instance.UnlockItem(ShardData.ShardType.Uniform, currentUniform.rarity, currentUniform.id);
        }
        SaveAndRefresh();
    }

    /// <summary>
    /// Saves the user list and, when online, updates tracker data before redrawing.
    /// </summary>
    void SaveAndRefresh()
    {
        DatabaseManager.UserDb.SaveList();
        if (DerbyNetwork.Instance.HasInternetConnection())
        {
            DerbyNetwork.Instance.UpdateUserTrackerData();
        }

        if (currentEquipment != null)
        {
            // The item is copied to a local first because ShowEquipment calls Clear, which nulls
            // the field; the local keeps it for the event.
            IEquipment equipment = currentEquipment;
            ShowEquipment(equipment);
            if (OnEquipmentChange != null) OnEquipmentChange(equipment);
        }
        else if (currentBoost != null)
        {
            IConsumable boost = currentBoost;
            ShowBoost(boost);
            if (OnBoostChange != null) OnBoostChange(boost);
        }
        else if (currentUniform != null)
        {
            UniformData uniform = currentUniform;
            ShowUniform(uniform);
            if (OnUniformChange != null) OnUniformChange(uniform);
        }
    }
}
