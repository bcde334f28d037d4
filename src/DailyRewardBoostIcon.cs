/*
 * Shows a consumable's icon sprite, and shows the fill overlay only when the consumable has a
 * duration type other than None.
 */
using UnityEngine;

public class DailyRewardBoostIcon : MonoBehaviour
{
	[SerializeField]
	private UISprite mainIcon;
	[SerializeField]
	private UISprite fillableSprite;

	public void SetIcon(ObjectPersistence.IConsumable consumable)
	{
		NGUITools.SetActive(fillableSprite.gameObject, consumable.DurationType != ObjectPersistence.ConsumableStore.eDurationType.None);
		mainIcon.spriteName = consumable.IconName;
	}
}
