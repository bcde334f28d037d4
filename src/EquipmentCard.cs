/*
 * Fills an equipment card. SetEquipmentData sets the frame from rarity, power and contact from
 * ShardManager, and level from the shard matching the equipment's type and id. SetEmpty shows a
 * placeholder for a slot type with a common frame, zero stats and a zero level.
 */
using UnityEngine;

using ObjectPersistence;

public class EquipmentCard : ItemCard
{
	[Header("Equipment Info")]
	[SerializeField]
	private EquipmentTexture itemIcon;
	[SerializeField]
	private UILabel nameLabel;

	public void SetEquipmentData(IEquipment equipment)
	{
		ShardData.ShardType shardType = ShardManager.EquipmentToShardTypeConversion(equipment.Type);
		ShardData shardData = ShardManager.Instance.GetShardByTypeAndId(shardType, equipment.Id);

		SetFrame(equipment.Rarity);
		SetPower(ShardManager.Instance.GetEquipmentPower(equipment));
		SetContact(ShardManager.Instance.GetEquipmentContact(equipment));
		SetLevelInfo(shardData, shardType, equipment.Rarity);
		itemIcon.ShowItem(equipment);
		nameLabel.text = equipment.Name.ToUpper();

		// circlePlus is hidden on a filled card and shown on an empty slot. The null check lets
		// cards without it skip this step.
		if (circlePlus != null)
		{
			NGUITools.SetActive(circlePlus, false);
		}
	}

	public void SetEmpty(EquipmentStore.eEquipmentType type)
	{
		SetFrame(ShardData.RarityType.Common);
		nameLabel.text = type.ToString().ToUpper();
		SetPower(0);
		SetContact(0);
		ShowZeroLevel();

		if (circlePlus != null)
		{
			NGUITools.SetActive(circlePlus, true);
		}
	}
}
