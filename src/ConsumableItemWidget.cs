/*
 * Shows a consumable's icon, its upper-cased name and how many the active user owns, such as "x3".
 * The consumable must not be null.
 */
using ObjectPersistence;
using UnityEngine;

public class ConsumableItemWidget : MonoBehaviour
{
    [SerializeField] private UISprite icon;
    [SerializeField] private UILabel nameLabel;
    [SerializeField] private UILabel countLabel;

    public void SetData(IConsumable consumable)
    {
        icon.spriteName = consumable.IconName;
        nameLabel.text = consumable.Name.ToUpper();
        countLabel.text = string.Format("x{0}", DatabaseManager.ActiveUser.NumConsumablesOwned(consumable.Id));
    }
}
