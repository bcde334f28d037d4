/*
 * Fills a shop card from one equipment item. It checks the active user's data to work out whether
 * the item is owned and equipped. Unowned items show their price with a coin or buck icon, while
 * owned items show a checkmark and an equipped or owned tag. The price group is recentered at the
 * end because the visible icon changes its width.
 */
using ObjectPersistence;
using UnityEngine;

public class PlayerSelectItemCard : MonoBehaviour
{
    [Header("Labels")]
    [SerializeField] private UILabel itemNameLabel;
    [SerializeField] private UILabel powerAmountLabel;
    [SerializeField] private UILabel contactAmountLabel;
    [SerializeField] private UILabel priceLabel;

    [Header("Textures")]
    [SerializeField] private EquipmentTexture itemIcon;

    [Header("Other Game Objects")]
    [SerializeField] private GameObject checkmark;
    [SerializeField] private GameObject buckIcon;
    [SerializeField] private GameObject coinIcon;
    [SerializeField] private GameObject equippedLabel;
    [SerializeField] private GameObject ownedLabel;
    [SerializeField] private CenterChildren priceLabelGroup;

    [Header("Label Colors")]
    [SerializeField] private Color coinLabelColor = Color.white;
    [SerializeField] private Color buckLabelColor = Color.white;
    
    /// <summary>
    /// Holds the last item passed to BuildCardFromEquipmentData.
    /// </summary>
    private IEquipment m_equipment;

    [HideInInspector]
    public bool Owned;

    [HideInInspector]
    public bool Equipped;
    
    public void BuildCardFromEquipmentData(IEquipment equipment)
    {
        m_equipment = equipment;
        itemNameLabel.text = m_equipment.Name;
        powerAmountLabel.text = m_equipment.Power.ToString();
        contactAmountLabel.text = m_equipment.Contact.ToString();
        priceLabel.text = m_equipment.Cost.ToString("N0");
        // Both flags are reset before the type checks, so an unrecognised type leaves the card as
        // not owned and not equipped.
        Owned = false;
        Equipped = false;

        // set image
        itemIcon.ShowItem(equipment);

        if (m_equipment.Type == EquipmentStore.eEquipmentType.Bat)
        {
            Owned = DatabaseManager.ActiveUser.BatsOwned.Contains(m_equipment.Id);
            // EquipmentUsed is indexed by the enum's integer value, so its slot order must match
            // eEquipmentType.
            Equipped = DatabaseManager.ActiveUser.EquipmentUsed[(int)EquipmentStore.eEquipmentType.Bat] == m_equipment.Id;
        }
        else if (m_equipment.Type == EquipmentStore.eEquipmentType.Glove)
        {
            Owned = DatabaseManager.ActiveUser.GlovesOwned.Contains(m_equipment.Id);
            Equipped = DatabaseManager.ActiveUser.EquipmentUsed[(int)EquipmentStore.eEquipmentType.Glove] == m_equipment.Id;
        }
        else if (m_equipment.Type == EquipmentStore.eEquipmentType.Cleat)
        {
            Owned = DatabaseManager.ActiveUser.CleatsOwned.Contains(m_equipment.Id);
            Equipped = DatabaseManager.ActiveUser.EquipmentUsed[(int)EquipmentStore.eEquipmentType.Cleat] == m_equipment.Id;
        }

        if (!Owned)
        {
            // Any currency other than Coins gets the buck icon and color.
            if (m_equipment.CostType == Currency.Type.Coins)
            {
                NGUITools.SetActive(coinIcon, true);
                NGUITools.SetActive(buckIcon, false);
                priceLabel.color = coinLabelColor;
            }
            else
            {
                NGUITools.SetActive(coinIcon, false);
                NGUITools.SetActive(buckIcon, true);
                priceLabel.color = buckLabelColor;
            }
            
            priceLabel.text = m_equipment.Cost.ToString("N0");
            
            NGUITools.SetActive(priceLabel.gameObject, true);
            NGUITools.SetActive(checkmark, false);
            NGUITools.SetActive(equippedLabel, false);
            NGUITools.SetActive(ownedLabel, false);
        }
        else
        {
            NGUITools.SetActive(buckIcon, false);
            NGUITools.SetActive(coinIcon, false);
            NGUITools.SetActive(priceLabel.gameObject, false);
            NGUITools.SetActive(checkmark, true);
            NGUITools.SetActive(equippedLabel, Equipped);
            // Exactly one of the equipped and owned tags is shown for an owned item.
            NGUITools.SetActive(ownedLabel, !Equipped);

        }

        // This must run after the icons and price label are toggled, because CenterChildren
        // measures the children widgets that exist at the time of the call.
        priceLabelGroup.Execute();
    }
}
