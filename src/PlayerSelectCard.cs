/*
 * Shows one player on the selection screen and relays clicks on it. BuildCardFromPlayerData stores
 * the player and calls Refresh. Refresh combines the player's shard record, ownership and the
 * active user's equipped player to choose which tab (at bat, price or unlock), overlay, trophy and
 * sale banner appear. Placeholder players skip that logic and only get placeholder data. Clicks
 * from the inner button card are forwarded through OnCardClick.
 */
using UnityEngine;
using ObjectPersistence;

public class PlayerSelectCard : MonoBehaviour
{
    [Header("Card")]
    [SerializeField]
    private PlayerButtonCard playerCard;

    [Header("Tabs")]
    [SerializeField]
    private GameObject unlockTab;
    [SerializeField]
    private GameObject atBatTab;
    [SerializeField]
    private GameObject priceTab;
    [SerializeField]
    private UILabel priceLabel;
    [SerializeField]
    private SaleBlock saleBlock;

    [Header("Other")]
    [SerializeField]
    private GameObject inactiveOverlay;
    [SerializeField]
    private GameObject champTrophy;

    //--------------------------

    private Player m_playerData;
    /// <summary>
    /// Set only by Refresh; true when the player is owned and is the one the active user has
    /// equipped.
    /// </summary>
    private bool markedAsEquipped;

    private bool isInactivePlayer;

    public bool MarkedAsEquipped
    {
        get { return markedAsEquipped; }
    }

    //--------------------------

    public event System.Action<Player> OnCardClick;

    //--------------------------

    void Awake()
    {
        // Subscribed once here; ClickCard passes each click on to OnCardClick listeners.
        playerCard.OnButtonClick += ClickCard;
    }

    public void BuildCardFromPlayerData(Player playerData)
    {
        m_playerData = playerData;
        Refresh();
    }

    public bool CardMatchesPlayer(int playerId)
    {
        // m_playerData is null until BuildCardFromPlayerData runs, so this needs a built card.
        return m_playerData.Id == playerId;
    }

    public void Refresh()
    {
        if (m_playerData != null && playerCard != null && !m_playerData.IsPlaceholder)
        {

            var shardItemData = ShardManager.Instance.GetShardByTypeAndId(ShardData.ShardType.Player, m_playerData.Id);
            playerCard.SetPlayerData(m_playerData, shardItemData);

            bool cardIsOwned = ObjectPersistence.ShardManager.Instance.IsItemOwned(shardItemData);
            bool playerIsEquipped = DatabaseManager.ActiveUser.PlayerUsed == m_playerData.Id;
            // Half unlocked means a level-0 shard record that already holds enough shards to
            // upgrade, for example 10 needed and 12 held.
            var halfUnlocked = (shardItemData != null && shardItemData.Level == 0 && ShardManager.Instance.ShardsNeededForUpgrade(shardItemData) <= shardItemData.Shards);
            // isLTO means a limited-time player whose offer is inactive and that is neither owned
            // nor half unlocked; such a card gets the inactive overlay and no price tab.
            bool isLTO = m_playerData.IsLTO && !m_playerData.LTOActive && !halfUnlocked && !cardIsOwned;

            NGUITools.SetActive(atBatTab, cardIsOwned && playerIsEquipped);
            NGUITools.SetActive(priceTab, !cardIsOwned && !halfUnlocked && !m_playerData.InactiveLTO && m_playerData.IsPurchaseable && !isLTO);
            NGUITools.SetActive(unlockTab, !cardIsOwned && halfUnlocked);
            NGUITools.SetActive(inactiveOverlay, isLTO);
            NGUITools.SetActive(champTrophy, m_playerData.Champion);

            markedAsEquipped = cardIsOwned && playerIsEquipped;
            priceLabel.text = m_playerData.Cost.ToString("N0");

            // A sale banner is shown only for cards still to be bought; owned or half-unlocked
            // cards hide the whole sale block.
            if (!cardIsOwned && !halfUnlocked)
            {
                priceLabel.text = m_playerData.Cost.ToString("N0");

                // Inside this branch the card is neither owned nor half unlocked, so IsLTO with
                // isLTO false means the limited offer is active, and that takes precedence over a
                // regular sale.
                if (m_playerData.IsLTO && !isLTO)
                {
                    saleBlock.ShowSaleData(m_playerData.GetLTOMinutesRemaining(), "LIMITED OFFER");
                }
                else if (m_playerData.IsOnSale)
                {
                    saleBlock.ShowSaleData(m_playerData.Sale.TimeRemaining, "ON SALE!");
                }
                else
                {
                    saleBlock.Hide();
                }
            }
            else
            {
                NGUITools.SetActive(saleBlock.gameObject, false);
            }
        }
        else if (m_playerData != null && playerCard != null && m_playerData.IsPlaceholder)
        {
            playerCard.SetPlaceholderData(m_playerData);
        }
    }

    public void ClickCard(Player p)
    {
        if (OnCardClick != null)
        {
            OnCardClick(p);
        }
    }
}
