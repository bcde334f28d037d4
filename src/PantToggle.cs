/*
 * Shows a toggle for one pant style. It shows the select or equipped tab by comparing that style
 * with the user's active pant style, shows the texture for Full or Half, sets a label such as
 * "Full Pants" and reports its style through OnToggleClick.
 */
using ObjectPersistence;
using ContentManagementSystem;

using System;
using UnityEngine;

public class PantToggle : MonoBehaviour
{
    private UniformData.PantStyle pantStyle;

    public GameObject equippedTab;

    public GameObject selectTab;

    public UILabel label;

    [SerializeField] private UITexture fullPantTexture;
    [SerializeField] private UITexture halfPantTexture;

    public event Action<UniformData.PantStyle> OnToggleClick;


    /// <summary>
    /// Tabs are set from the equipped state first, and hideAllTabs then hides both.
    /// </summary>
    public void SetPantStyle(UniformData.PantStyle style, bool hideAllTabs = false)
    {
        pantStyle = style;

        bool equipped = DatabaseManager.ActiveUser.GetActivePantStyle() == style;
        selectTab.SetActive(!equipped);
        equippedTab.SetActive(equipped);

        if (hideAllTabs)
        {
            selectTab.SetActive(false);
            equippedTab.SetActive(false);
        }

        fullPantTexture.gameObject.SetActive(style == UniformData.PantStyle.Full);
        halfPantTexture.gameObject.SetActive(style == UniformData.PantStyle.Half);

        label.text = string.Format("{0} Pants", style.ToString());
    }

    public void Refresh()
    {
        // Passes only the stored style, so hideAllTabs falls back to false and the tabs reappear.
        this.SetPantStyle(pantStyle);
    }

    public void ClickPantToggle()
    {
        // Raises the event with the stored style only when a listener is attached.
        if(OnToggleClick != null)OnToggleClick(pantStyle);
    }
}
