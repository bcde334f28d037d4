/*
 * Shows one equipped item's power and contact bonuses and opens the matching item-select screen
 * when clicked. SetEquipmentInfo stores the item and writes signed stat labels tinted positive or
 * negative. A null item shows "0" in the positive color and leaves the icon untouched.
 * ClickEquipment can play a white flash first, then asks the pregame UI for the item's type,
 * falling back to the serialized default type when no item is set.
 */
using UnityEngine;

using ObjectPersistence;

public class PlayerSelectEquipmentCard : MonoBehaviour 
{
    [Header("Sprites")]
    [SerializeField]
    private UISprite itemSprite;
    [SerializeField]
    private UISprite powerIcon;
    [SerializeField]
    private UISprite contactIcon;
    [SerializeField]
    private EquipmentTexture itemIcon;
    [SerializeField]
    private ButtonFlash whiteFlash;

    [Header("Labels")]
    [SerializeField]
    private UILabel powerLabel;
    [SerializeField]
    private UILabel contactLabel;

    [Header("Colors")]
    [SerializeField]
    private Color positiveColor;
    [SerializeField]
    private Color negativeColor;

    [Header("Defaults")]
    [SerializeField]
    private EquipmentStore.eEquipmentType defaultEquipmentType;

    private IEquipment m_equipment;

    public void SetEquipmentInfo(IEquipment equipment)
    {
        m_equipment = equipment;

        if ( equipment == null )
        {
            powerLabel.text = GetFormatedAmountString(0);
            contactLabel.text = GetFormatedAmountString(0);

            powerLabel.color = positiveColor;
            powerIcon.color = positiveColor;
            contactLabel.color = positiveColor;
            contactIcon.color = positiveColor;
        }
        else
        {
            powerLabel.text = GetFormatedAmountString(equipment.Power);
            contactLabel.text = GetFormatedAmountString(equipment.Contact);

            // Zero counts as negative here: a stat of 0 gets negativeColor, while the null-item
            // path above tints its zeros positive.
            powerLabel.color = equipment.Power > 0 ? positiveColor : negativeColor;
            powerIcon.color = equipment.Power > 0 ? positiveColor : negativeColor;
            contactLabel.color = equipment.Contact > 0 ? positiveColor : negativeColor;
            contactIcon.color = equipment.Contact > 0 ? positiveColor : negativeColor;

            itemIcon.ShowItem(equipment, false);
        }
    }

    /// <summary>
    /// Adds a plus sign only to positive values: 5 becomes "+5", 0 stays "0", and -3 keeps its own
    /// minus sign as "-3".
    /// </summary>
    private string GetFormatedAmountString(int amt)
    {
        string txt = amt.ToString();

        if (amt > 0)
        {
            txt = "+" + txt;
        }

        return txt;
    }

    /// <summary>
    /// Prefixes the id with the item's type, so a bat with id 7 gives "Bat7"; any other type gives
    /// the bare id.
    /// </summary>
    private string GetSpriteName(IEquipment eq)
    {
        string txt = eq.Id.ToString();

        if (eq.Type == EquipmentStore.eEquipmentType.Bat)
        {
            txt = "Bat" + txt;
        }
        else if (eq.Type == EquipmentStore.eEquipmentType.Glove)
        {
            txt = "Glove" + txt;
        }
        else if (eq.Type == EquipmentStore.eEquipmentType.Cleat)
        {
            txt = "Cleat" + txt;
        }

        return txt;
    }

    public void ClickEquipment()
    {
        if (whiteFlash == null)
        {
            GoToEquipmentState();
        }
        else
        {
            // Passes the transition to ShowFlash as a callback instead of calling it directly.
            whiteFlash.ShowFlash(GoToEquipmentState);
        }
    }

    private void GoToEquipmentState()
    {
        // Without a stored item, the card's own defaultEquipmentType decides which list opens.
        if (m_equipment == null)
        {
            PregameUI.Instance.ShowItemSelectState(defaultEquipmentType);
        }
        else
        {
            PregameUI.Instance.ShowItemSelectState(m_equipment.Type);
        }
    }
}
