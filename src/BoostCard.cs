/*
 * Fills a boost card widget from a consumable, with null showing only the empty slot and a NO
 * BOOST label. Otherwise it shows the icon, the upper-cased name and, when asked, the active
 * user's owned count. The passive or active label is set in both cases.
 */
using UnityEngine;

using ObjectPersistence;

public class BoostCard : MonoBehaviour
{
	[SerializeField]
	private UISprite icon;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UILabel typeLabel;
	[SerializeField]
	private UILabel countLabel;
	[SerializeField]
	private GameObject emptySlot;

	public void SetConsumableData(IConsumable consumable, bool passive, bool showOwnedCount)
	{
		typeLabel.text = passive ? "PASSIVE" : "ACTIVE";
		// The empty slot and the icon are never shown together, and the count needs both a
		// consumable and showOwnedCount.
		NGUITools.SetActive(emptySlot, consumable == null);
		NGUITools.SetActive(icon.gameObject, consumable != null);
		NGUITools.SetActive(countLabel.gameObject, consumable != null && showOwnedCount);

		if (consumable == null)
		{
			nameLabel.text = "NO BOOST";
			return;
		}

		icon.spriteName = consumable.IconName;
		nameLabel.text = consumable.Name.ToUpper();
		countLabel.text = string.Format("x{0}", DatabaseManager.ActiveUser.NumConsumablesOwned(consumable.Id));
	}
}
