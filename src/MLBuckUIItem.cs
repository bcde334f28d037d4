/*
 * Displays one purchasable MLBuck bundle in a store list and reports clicks on it. Setup stores
 * the item record, fills the amount and price labels, and puts the element into its regular,
 * non-bonus layout. The NGUI click handler later passes that same stored record to whoever
 * subscribed to mlbuckItemClicked.
 */
using ObjectPersistence;
using System.Globalization;
using UnityEngine;

/// <summary>
/// MLBuck UIElement
/// </summary>
public class MLBuckUIItem : MonoBehaviour
{
    public event System.Action<MLBuckItem> mlbuckItemClicked;

    public UISprite backingSprite;

    public UILabel MLBuckAmountLabel;
    public UILabel TypeLabel;
    
    public UILabel realDollarCostLabel;
    public UISprite MLBuckBacking;

    public MenuButtonType purchaseButton;

    [SerializeField]
    private UIGrid m_iconGrid;
    [SerializeField]
    private GameObject m_icon;
    
    [SerializeField]
    private GameObject m_bonusContainer;

    [SerializeField]
    private UILabel m_bonusMLBuckAmountLabel;
    [SerializeField]
    private UILabel m_bonusOldMLBuckAmount;
    [SerializeField]
    private UILabel m_bonusMLBuckType;
    [SerializeField]
    private UILabel m_bonusPercentLabel;
    [SerializeField]
    private UISprite m_bonusSlash;
    [SerializeField]
    private UISprite m_flare;
    [SerializeField]
    private GameObject m_mlbuckAmountBacking;

    [SerializeField]
    private bool m_bonusMode = false;

    [SerializeField]
    private MLBuckItem record;

    /// <summary>
    /// Swaps between the bonus container and the regular amount widgets (amount label, type label,
    /// amount backing, main backing), and brightens the flare to 0.9 alpha in bonus mode against
    /// 0.5 otherwise.
    /// </summary>
    private void SetBonusMode(bool bonusMode)
    {
        if (bonusMode)
        {
            m_flare.alpha = 0.9f;
            m_bonusContainer.SetActive(true);
            MLBuckAmountLabel.gameObject.SetActive(false);
            TypeLabel.gameObject.SetActive(false);
            m_mlbuckAmountBacking.gameObject.SetActive(false);
            backingSprite.gameObject.SetActive(false);
        }
        else
        {
            m_flare.alpha = 0.5f;
            m_bonusContainer.SetActive(false);
            MLBuckAmountLabel.gameObject.SetActive(true);
            TypeLabel.gameObject.SetActive(true);
            m_mlbuckAmountBacking.gameObject.SetActive(true);
            backingSprite.gameObject.SetActive(true);
        }
    }

    public void Setup(int index, MLBuckItem item)
    {
        record = item;
        // A fixed en-US culture makes the amount use comma grouping on any device locale, so 12500
        // with "N0" shows as "12,500".
        CultureInfo cultureInfo = new CultureInfo("en-US");
        MLBuckAmountLabel.text = record.MLBuckAmount.ToString("N0", cultureInfo);
        MLBuckAmountLabel.MakePixelPerfect();
        // A price string already supplied on the item is shown as is; otherwise RealDollarCost is
        // formatted as currency with the current thread culture, since no format provider is
        // passed here.
        if (!string.IsNullOrEmpty(record.DisplayPrice))
        {
            realDollarCostLabel.text = record.DisplayPrice;
        }
        else
        {
            realDollarCostLabel.text = string.Format("{0:C}", record.RealDollarCost);
        }
        realDollarCostLabel.MakePixelPerfect();
        SetBonusMode(false);
    }

    /// <summary>
    /// Handles clicking of the store UI element (NGUI listener)
    /// </summary>
    private void OnClicked()
    {
        // Sends the record stored by the last Setup call, or the serialized value if Setup never
        // ran.
        mlbuckItemClicked(record);
    }
}
