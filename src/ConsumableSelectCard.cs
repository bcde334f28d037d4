/*
 * Store card for one consumable. ShowItem stores the item and Refresh redraws the boost card,
 * description, price, equipped or owned tab and sale block from the active user's data. A click
 * hands the item to an OnCardClick listener. With no listener, an owned item is equipped, the user
 * list is saved and OnTriggerRefresh is raised.
 */
using System;
using UnityEngine;

using ObjectPersistence;

public class ConsumableSelectCard : MonoBehaviour
{
	[SerializeField]
	private BoostCard boostCard;
	[SerializeField]
	private UILabel descriptionLabel;
	[SerializeField]
	private SaleBlock saleBlock;
	[SerializeField]
	private UIButton cardButton;

	[Header("Tabs")]
	[SerializeField]
	private GameObject equippedTab;
	[SerializeField]
	private GameObject ownedTab;
	[SerializeField]
	private UILabel priceLabel;

	private IConsumable m_item;

	public event Action<IConsumable> OnCardClick;
	public event Action OnTriggerRefresh;

	public IConsumable Item { get { return m_item; } }

	/// <summary>
	/// Read live from the user record, so it reflects changes made since the last Refresh.
	/// </summary>
	public bool Equipped { get { return DatabaseManager.ActiveUser.IsUsingConsumable(m_item); } }

	public void ShowItem(IConsumable item)
	{
		m_item = item;
		Refresh();
	}

	/// <summary>
	/// Needs ShowItem first, because m_item is used without a null check.
	/// </summary>
	public void Refresh()
	{
		bool owned = DatabaseManager.ActiveUser.IsConsumableOwned(m_item.Id);
		boostCard.SetConsumableData(m_item, m_item.Type == ConsumableStore.eType.Passive, true);
		descriptionLabel.text = m_item.Description;
		priceLabel.text = Currency.ToString(m_item.CostType, m_item.Cost);
		NGUITools.SetActive(equippedTab, Equipped);
		// The owned tab shows only when the item is not equipped, so at most one tab is visible.
		NGUITools.SetActive(ownedTab, owned && !Equipped);

		if (m_item.IsOnSale)
		{
			saleBlock.ShowSaleData();
		}
		else
		{
			saleBlock.Hide();
		}
	}

	public void Disable()
	{
		cardButton.isEnabled = false;
	}

	public void ClickCard()
	{
		if (OnCardClick != null)
		{
			OnCardClick(m_item);
		}
		else if (DatabaseManager.ActiveUser.IsConsumableOwned(m_item.Id))
		{
			DatabaseManager.ActiveUser.SetConsumableUsed(m_item.Id);
			DatabaseManager.UserDb.SaveList();
			if (OnTriggerRefresh != null)
			{
				OnTriggerRefresh();
			}
		}
	}
}
