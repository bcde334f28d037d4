/*
 * Fills a scrolling NGUI grid with selection cards for either consumable boosts or one equipment
 * category, and can rebuild that same list on request. Each Show method records the chosen kind
 * and type, destroys the previous cards and moves on-sale entries to the front. It then adds one
 * card per entry and sets the header texts. Rebuild replays whichever Show method ran last. The
 * active user's inventory tutorial state decides whether the watch-video button is shown and, for
 * consumables, which cards stay enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using ObjectPersistence;

public class ItemSelectState : PregameUIState 
{
    /// <summary>
    /// Tracks which list is on screen so Rebuild knows which Show method to replay; None means
    /// neither.
    /// </summary>
    enum StateCategory
    {
        None,
        Consumable,
        Item
    }

    /// <summary>
    /// Filled with the owned count and then the shown count; the bracketed codes are NGUI color
    /// tags, so 3 of 10 renders as a white 3, grey OF, a white 10 and grey OWNED.
    /// </summary>
    private const string OWNED_TEMPLATE_TEXT = "[FFFFFF]{0}[-] [656565]OF[-] [FFFFFF]{1}[-] [656565]OWNED[-]";
    [SerializeField]
    GameObject itemPreviewPrefab;

    [SerializeField]
    GameObject consumablePreviewPrefab;

    [SerializeField]
    UIScrollView scrollParent;
    
    [SerializeField]
    UILabel topText;

	[SerializeField]
	UILabel ownedText;

    [SerializeField]
    WatchVideoButton watchVideoButton;
	
    StateCategory currentstate = StateCategory.None;

    ConsumableStore.eType m_current_consumable_type;
    EquipmentStore.eEquipmentType m_current_equipment_type;

	/// <summary>
	/// Every card created by the Show methods is kept here so DestroyCurrentCards can remove it
	/// before the next list is built.
	/// </summary>
	List<ItemSelectCard> currentCards = new List<ItemSelectCard>();
    List<ConsumableSelectCard> currentConsumableCards = new List<ConsumableSelectCard>();

    public override void HideState(bool animate = false, Action OnHideCallback = null)
    {
        base.HideState(animate, OnHideCallback);
        // With the category cleared, a Rebuild while hidden redraws no cards until a Show method
        // runs again.
        currentstate = StateCategory.None;
    }

    public override void Rebuild()
    {
        if(currentstate == StateCategory.Consumable)
        {
            ShowConsumables(m_current_consumable_type);
        }
        else if(currentstate == StateCategory.Item)
        {
            ShowItemsInCategory(m_current_equipment_type);
        }
        ShowWatchVideoButton();
    }

    private void ShowWatchVideoButton()
    {
        watchVideoButton.SetCurrencyReward(Currency.Type.Coins, AdManager.adRewardCoins);
        watchVideoButton.Show();
    }

    void DestroyCurrentCards()
	{
        foreach(var currentCard in currentCards)
        {
            Destroy(currentCard.gameObject);
        }
        foreach(var currentCard in currentConsumableCards)
        {
            Destroy(currentCard.gameObject);
        }
        
        currentCards.Clear();
        currentConsumableCards.Clear();
	}


    public void ShowConsumables(ConsumableStore.eType type)
    {
        m_current_consumable_type = type;
        currentstate = StateCategory.Consumable;
        scrollParent.ResetPosition();
        
        DestroyCurrentCards();
        List<IConsumable> consumables = null;
        if(type == ConsumableStore.eType.Active)
        {
            consumables = DatabaseManager.ConsumableDb.GetActives();
        }
        else
        {
            consumables = DatabaseManager.ConsumableDb.GetPassives();
        }

        if(consumables == null)
        {
            return;
        }

        // Each on-sale entry is removed and reinserted at index 0, which reverses their relative
        // order: [A, B*, C, D*] becomes [D*, B*, A, C].
        List<IConsumable> onSaleList = new List<IConsumable>();
        for(int i = 0; i < consumables.Count; ++i)
        {
            if(consumables[i].IsOnSale)
            {
                onSaleList.Add(consumables[i]);
            }
        }

        for(int i = 0; i < onSaleList.Count; ++i)
        {
            consumables.Remove(onSaleList[i]);
            consumables.Insert(0, onSaleList[i]);
        }

        for (int i = 0; i < consumables.Count; i++)
        {
            GameObject go = NGUITools.AddChild(scrollParent.gameObject, consumablePreviewPrefab);
            ConsumableSelectCard itemSelect = go.GetComponent<ConsumableSelectCard>();
            itemSelect.ShowItem(consumables[i]);
            currentConsumableCards.Add(itemSelect);
            itemSelect.OnTriggerRefresh += OnTriggerRefresh;
        }

        scrollParent.GetComponent<UIGrid>().repositionNow = true;

        topText.text = "CHOOSE A BOOST";
		NGUITools.SetActive(ownedText.gameObject, false);

        //Need to call one frame later
        Invoke("ResetScrollPosition", 0);

        // During the BoostSelectable tutorial step only the card whose item Id is 12 stays enabled
        // and the video button is hidden; in every other state the button is shown.
        if(DatabaseManager.ActiveUser.InventoryTutorialState == Inventory.TutorialState.BoostSelectable)
        {
            foreach(var consumableCard in currentConsumableCards)
            {
                //If not invincibility
                if(consumableCard.Item.Id != 12)
                {
                    consumableCard.Disable();
                }
            }
            watchVideoButton.Hide();
		}
        else
        {
            ShowWatchVideoButton();
        }
    }

    /// <summary>
    /// Subscribed on every consumable card, so an event from any one card refreshes all consumable
    /// cards.
    /// </summary>
    void OnTriggerRefresh()
    {
        foreach(var currentCard in currentConsumableCards)
        {
            currentCard.Refresh();
        }
    }

	public void ShowItemsInCategory(EquipmentStore.eEquipmentType equipmentType)
	{
        m_current_equipment_type = equipmentType;
		currentstate = StateCategory.Item;
		scrollParent.ResetPosition();
		
		DestroyCurrentCards();
		List<IEquipment> equipment = DatabaseManager.EquipmentDb.GetAllEquipmentByType(equipmentType);

        // Unlike the consumable list, an owned item is not promoted even when it is on sale;
        // promoted items still end up in reverse order.
        List<IEquipment> onSaleList = new List<IEquipment>();
        for(int i = 0; i < equipment.Count; ++i)
        {
            if(equipment[i].IsOnSale && !DatabaseManager.ActiveUser.OwnsEquipment(equipment[i]))
            {
                onSaleList.Add(equipment[i]);
            }
        }

        for(int i = 0; i < onSaleList.Count; ++i)
        {
            equipment.Remove(onSaleList[i]);
            equipment.Insert(0, onSaleList[i]);
        }

        int ownedItemCount = 0;
        int equipCount = 0;
        // Unowned promo-only items are skipped before counting, so both numbers in ownedText cover
        // shown cards only: 8 items, 2 of them unowned promo ones, with 3 owned gives 3 OF 6
        // OWNED.
        for (int i = 0; i < equipment.Count; i++)
        {
            if(equipment[i].PromoOnly && !DatabaseManager.ActiveUser.OwnsEquipment(equipment[i]))
            {
                continue;
            }
            GameObject go = NGUITools.AddChild(scrollParent.gameObject, itemPreviewPrefab);
            ItemSelectCard itemSelect = go.GetComponent<ItemSelectCard>();
            itemSelect.BuildCard(equipment[i]);
            currentCards.Add(itemSelect);
            equipCount++;
            if(itemSelect.Owned)
            {
                ownedItemCount++;
            }
        }

        scrollParent.GetComponent<UIGrid>().repositionNow = true;

        topText.text = "CHOOSE A " + equipmentType.ToString().ToUpper();
		ownedText.text = string.Format(OWNED_TEMPLATE_TEXT, ownedItemCount, equipCount);
		NGUITools.SetActive(ownedText.gameObject, true);

        // The video button appears only once the inventory tutorial is complete, a stricter rule
        // than the consumable list uses.
        if(DatabaseManager.ActiveUser.InventoryTutorialState == Inventory.TutorialState.Complete)
        {
            ShowWatchVideoButton();
        }else{
            watchVideoButton.Hide();
        }

        //Need to call one frame later
        Invoke("ResetScrollPosition", 0);

    }

    /// <summary>
    /// Called through Invoke by its string name, so renaming it silently stops the delayed scroll
    /// reset.
    /// </summary>
    void ResetScrollPosition()
    {
        scrollParent.ResetPosition();
    }
}
