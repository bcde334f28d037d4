/*
 * Card for one piece of equipment in a selection list. BuildCard takes a snapshot of ownership,
 * equipped state, shard level and shard count, and shows one of three tabs. Refresh compares that
 * snapshot with the current user and shard data, rebuilds, and returns whether anything changed. A
 * click goes to subscribers or, with none, to the pregame preview.
 */
using System;
using UnityEngine;

using ObjectPersistence;

public class ItemSelectCard : MonoBehaviour
{
	[SerializeField]
	private EquipmentCard equipmentCard;
	[SerializeField]
	private SaleBlock saleBlock;

	[Header("Tabs")]
	[SerializeField]
	private GameObject equippedTab;
	[SerializeField]
	private GameObject ownedTab;
	[SerializeField]
	private GameObject priceTab;
	[SerializeField]
	private UILabel priceLabel;

	/// <summary>
	/// Snapshot from the last BuildCard, compared in CardHasChanged.
	/// </summary>
	private IEquipment m_equipment;
	private bool m_owned;
	private bool m_equipped;
	private int m_level;
	private int m_shards;

	public event Action<IEquipment> OnItemClick;

	public IEquipment Equipment { get { return m_equipment; } }

	public bool Owned { get { return m_owned; } }

	public bool Equipped { get { return m_equipped; } }

	public void BuildCard(IEquipment equipment)
	{
		m_equipment = equipment;
		m_owned = DatabaseManager.ActiveUser.OwnsEquipment(equipment);
		m_equipped = DatabaseManager.ActiveUser.IsUsingEquipment(equipment);
		ShardData shardData = CurrentShard();
		// With no shard record, level and shard count are taken as 0, both here and in
		// CardHasChanged.
		m_level = shardData == null ? 0 : shardData.Level;
		m_shards = shardData == null ? 0 : shardData.Shards;

		equipmentCard.SetEquipmentData(equipment);
		// Equipped shows when owned and in use, Owned when owned but not in use, Price when not
		// owned.
		NGUITools.SetActive(equippedTab, m_owned && m_equipped);
		NGUITools.SetActive(ownedTab, m_owned && !m_equipped);
		NGUITools.SetActive(priceTab, !m_owned);
		priceLabel.text = Currency.ToString(equipment.CostType, equipment.Cost);

		// The sale block shows only for unowned items on sale.
		if (equipment.IsOnSale && !m_owned)
		{
			saleBlock.ShowSaleData();
		}
		else
		{
			saleBlock.Hide();
		}
	}

	public bool CardHasChanged()
	{
		ShardData shardData = CurrentShard();
		return m_owned != DatabaseManager.ActiveUser.OwnsEquipment(m_equipment)
			|| m_equipped != DatabaseManager.ActiveUser.IsUsingEquipment(m_equipment)
			|| m_level != (shardData == null ? 0 : shardData.Level)
			|| m_shards != (shardData == null ? 0 : shardData.Shards);
	}

	public bool Refresh()
	{
		// The change check has to run before BuildCard, which overwrites the snapshot it compares
		// against.
		bool changed = CardHasChanged();
		BuildCard(m_equipment);
		return changed;
	}

	public void ClickItem()
	{
		// Subscribers take precedence; the preview opens only when no one is subscribed and a
		// PregameUI instance exists.
		if (OnItemClick != null)
		{
			OnItemClick(m_equipment);
		}
		else if (PregameUI.Instance != null)
		{
			PregameUI.Instance.ShowItemPreviewState(m_equipment);
		}
	}

	private ShardData CurrentShard()
	{
		return ShardManager.Instance.GetShardByTypeAndId(ShardManager.EquipmentToShardTypeConversion(m_equipment.Type), m_equipment.Id);
	}
}
