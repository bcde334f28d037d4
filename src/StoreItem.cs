/*
 * Shows one store entry, which is a player, a consumable or a piece of equipment, in an NGUI cell
 * and tracks whether it is checked or owned. The caller sets Data to the matching object and then
 * calls SetState. SetState casts Data by screen state, fills the name, cost, stats or text and
 * icon, and locks the entry if the active user already owns it. The check, lock, glow and
 * consumables-screen methods adjust the cell after that.
 */
using System;
using UnityEngine;

public class StoreItem : MonoBehaviour
{
    [SerializeField]
    public UILabel m_itemNameLabel;

    [SerializeField]
    public GameObject m_statsGroup;

    [SerializeField]
    public GameObject m_textGroup;

    [SerializeField]
    public GameObject m_playerItem;

    [SerializeField]
    public UILabel m_stat1Label;

    [SerializeField]
    public UILabel m_stat1Data;

    [SerializeField]
    public UILabel m_stat2Label;

    [SerializeField]
    public UILabel m_stat2Data;

    [SerializeField]
    public UILabel m_costLabel;

    [SerializeField]
    public UISprite m_coinIcon;

    /// <summary>
    /// Local positions for the currency icon and cost label; SetUsesCoins and SetUsesSeltaLor move
    /// them between these pairs.
    /// </summary>
    [SerializeField]
    public Vector3 m_coinsIconPos;

    [SerializeField]
    public Vector3 m_coinsCostPos;

    [SerializeField]
    public Vector3 m_SeltaLorIconPos;

    [SerializeField]
    public Vector3 m_SeltaLorCostPos;

    [SerializeField]
    public UILabel m_text;

    [SerializeField]
    public UISprite m_check;

    [SerializeField]
    public GameObject m_checkBox;    

    [SerializeField]
    public UISprite m_icon;

    [SerializeField]
    public PlayerHeadSimpleTexture m_playerHead;

    [SerializeField]
    public PlayerHead m_teamLogo;

    [SerializeField]
    public GameObject m_lock;

    [SerializeField]
    public UILabel m_lockLabel;

    [SerializeField]
    public UISprite m_lockIcon;

    [SerializeField]
    public UISprite m_glow;

    /// <summary>
    /// Stays -1 until SetState reads an id from Data.
    /// </summary>
    private int m_id = -1;
    private int m_cost;
    private Currency.Type m_costType;
    private bool m_checked;
    /// <summary>
    /// SetStat reads this to choose the number format, so SetState stores it before writing any
    /// stat.
    /// </summary>
    private Consumables.eScreenState m_state;
    private ObjectPersistence.EquipmentStore.eEquipmentType m_type;
    /// <summary>
    /// Must hold an object of the type SetState expects for the chosen state; an as-cast gives null
    /// for any other type, and the member reads that follow then throw.
    /// </summary>
    private object m_data;
    private int m_itemNumber;

    /// <summary>
    /// Rows are the two stats, columns the name label and the value label; SetState fills it on
    /// every call because the initializer only creates empty slots.
    /// </summary>
    private UILabel[,] m_statLabels = new UILabel[2, 2];

    public int ID { get { return m_id; } }

    public int Cost { get { return m_cost; } }

    public Currency.Type CostType { get { return m_costType; } }

    public bool Checked { get { return m_checked; } }

    public ObjectPersistence.EquipmentStore.eEquipmentType EquipmentType { get { return m_type; } }

    public object Data { set { m_data = value; } }

    public int ItemNumber { get { return m_itemNumber; } set { m_itemNumber = value; } }

    // Use this for initialization
    private void Start()
    {
        // Starts unchecked, with the check mark hidden.
        ToggleChecked(false);
    }

    public void SetButtonMessageTarget(GameObject obj)
    {
        GetComponent<UIButtonMessage>().target = obj;
    }

    public void SetState(Consumables.eScreenState state, string customTextString = null)
    {
        m_statLabels[0, 0] = m_stat1Label;
        m_statLabels[0, 1] = m_stat1Data;
        m_statLabels[1, 0] = m_stat2Label;
        m_statLabels[1, 1] = m_stat2Data;

        m_state = state;

        string itemName = string.Empty;

        // The optional parts are hidden, the item unlocked and the coin layout applied first, so
        // each state only turns on what it needs.
        NGUITools.SetActive(m_textGroup, false);
        NGUITools.SetActive(m_statsGroup, false);
        NGUITools.SetActive(m_playerItem, false);
        NGUITools.SetActive(m_icon.gameObject, false);
        SetLocked(false);

		SetUsesCoins();

        if (m_state == Consumables.eScreenState.Players)
        {
            ObjectPersistence.Player p = m_data as ObjectPersistence.Player;

            NGUITools.SetActive(m_playerItem, true);

            // A custom text replaces the power and contact stats.
            if (string.IsNullOrEmpty(customTextString))
            {
                NGUITools.SetActive(m_statsGroup, true);
                SetStat(0, "POWER", p.Power);
                SetStat(1, "CONTACT", p.Contact);
            }
            else
            {
                NGUITools.SetActive(m_textGroup, true);
                m_text.text = customTextString;
            }

            m_cost = p.Cost;
            // The player cost type is fixed to SeltaLor, so the currency switch below always runs
            // for players.
            m_costType = Currency.Type.SeltaLor;
            itemName = p.Name;
            m_id = p.Id;

            // Spaces are stripped from the name to form the head key, so a name "Ab Cd" becomes
            // "AbCd".
            m_playerHead.SetHead(p.Name.Replace(" ", string.Empty),p.AllStarGame);
            m_teamLogo.SetHead(p.Team.Asset, false);
            m_lockLabel.text = "SIGNED";
            // Owned players are labelled SIGNED, with the lock icon at a fixed offset.
            m_lockIcon.transform.localPosition = new Vector3(24.5f, 11f, 0f);

            if (DatabaseManager.ActiveUser.PlayersOwned.Contains(m_id))
            {
                SetLocked(true);
            }
        }
        else if (m_state == Consumables.eScreenState.Consumables)
        {
            ObjectPersistence.IConsumable c = m_data as ObjectPersistence.IConsumable;

            NGUITools.SetActive(m_icon.gameObject, true);

            m_cost = c.Cost;
            m_costType = Currency.Type.Coins;
            itemName = c.Name;
            m_icon.spriteName = "Cons_" + c.IconName;
            m_icon.MakePixelPerfect();
            m_id = c.Id;

            NGUITools.SetActive(m_textGroup, true);
            m_text.text = c.Description;

            if (DatabaseManager.ActiveUser.IsConsumableOwned(m_id))
            {
                SetLocked(true);
            }
        }
        else
        {
            ObjectPersistence.IEquipment e = m_data as ObjectPersistence.IEquipment;

            NGUITools.SetActive(m_statsGroup, true);
            NGUITools.SetActive(m_icon.gameObject, true);

            m_cost = e.Cost;
            m_costType = e.CostType;
            itemName = e.Name;
            m_id = e.Id;
            m_type = e.Type;

            string assetNameBase = string.Empty;
            bool locked = false;

            // Only Bat, Cleat and Glove get a prefix and an ownership check; any other type gets a
            // sprite named by the id alone and stays unlocked. A Bat with id 3 uses sprite Bat3
            // and is locked if 3 is in BatsOwned.
            if (m_type == ObjectPersistence.EquipmentStore.eEquipmentType.Bat)
            {
                assetNameBase = "Bat";
                locked = DatabaseManager.ActiveUser.BatsOwned.Contains(m_id);
            }
            else if (m_type == ObjectPersistence.EquipmentStore.eEquipmentType.Cleat)
            {
                assetNameBase = "Cleat";
                locked = DatabaseManager.ActiveUser.CleatsOwned.Contains(m_id);
            }
            else if (m_type == ObjectPersistence.EquipmentStore.eEquipmentType.Glove)
            {
                assetNameBase = "Glove";
                locked = DatabaseManager.ActiveUser.GlovesOwned.Contains(m_id);
            }

            m_icon.spriteName = assetNameBase + e.Id.ToString();
            m_icon.MakePixelPerfect();

            SetStat(0, "POWER", e.Power);
            SetStat(1, "CONTACT", e.Contact);
            SetLocked(locked);
        }

        // The coin layout was applied at the start, so only SeltaLor needs switching here;
        // consumables always keep coins.
        if (m_costType == Currency.Type.SeltaLor)
        {
            SetUsesSeltaLor();
        }

        m_itemNameLabel.text = itemName;
        m_costLabel.text = m_cost.ToString();
    }

    private void SetUsesCoins()
    {
        m_coinIcon.spriteName = "Coin";
        m_coinIcon.gameObject.transform.localPosition = m_coinsIconPos;
        m_coinIcon.MakePixelPerfect();
        m_costLabel.gameObject.transform.localPosition = m_coinsCostPos;
    }

    private void SetUsesSeltaLor()
    {
        m_coinIcon.spriteName = "SeltaLorIcon";
        m_coinIcon.gameObject.transform.localPosition = m_SeltaLorIconPos;
        m_coinIcon.MakePixelPerfect();
        m_costLabel.gameObject.transform.localPosition = m_SeltaLorCostPos;
    }

    public void SetText(string text)
    {
        m_text.text = text;
    }

    private void SetStat(int idx, string label, int modifier)
    {
        NGUITools.SetActive(m_statLabels[idx, 0].gameObject, true);
        NGUITools.SetActive(m_statLabels[idx, 1].gameObject, true);

        m_statLabels[idx, 0].text = label;

        // Player stats are shown as plain values; other stats are modifiers shown with a sign: 5
        // gives "+5", 0 gives "+0" and -2 gives "-2".
        if (m_state == Consumables.eScreenState.Players)
        {
            m_statLabels[idx, 1].text = modifier.ToString();
        }
        else
        {
            m_statLabels[idx, 1].text = (modifier >= 0 ? "+" : string.Empty) + modifier.ToString();
        }
    }

    public void ToggleChecked(bool? forcedValue = null)
    {
        // A value sets the state directly; null flips it.
        if (forcedValue.HasValue)
        {
            m_checked = forcedValue.Value;
        }
        else
        {
            m_checked = !m_checked;
        }

        NGUITools.SetActive(m_check.gameObject, m_checked);
    }

    public void SetLocked(bool locked)
    {
        // An owned item loses its collider and its check mark and box, and shows the lock overlay
        // instead.
        GetComponent<BoxCollider>().enabled = !locked;

        NGUITools.SetActive(m_lock, locked);
        NGUITools.SetActive(m_check.gameObject, !locked);
        NGUITools.SetActive(m_checkBox, !locked);
    }

    public void SetCentered(bool centered)
    {
        // The centred item's glow is fully opaque; the others are at half alpha.
        if (centered)
        {
            m_glow.alpha = 1.0f;
        }
        else
        {
            m_glow.alpha = 0.5f;
        }
    }

    public void SetForConsumablesScreen()
    {
        NGUITools.SetActive(m_check.gameObject, false);
        NGUITools.SetActive(m_checkBox, false);
    }
}
