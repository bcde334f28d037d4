/*
 * Fills a player card's labels, stat bars, head and logo images, tier icon and price tag from
 * values set by its caller, mostly through write-only properties that push straight to the UI.
 * Dates arrive as packed integers and are reformatted. Signed state changes the tab text and
 * color, hides the price tag and disables the card's collider. PlayerId, Signed, CardNumber and
 * Cost are the only values kept for reading back.
 */
using UnityEngine;
using TMPro;

public class PlayerCard : MonoBehaviour
{
    public UILabel m_PlayerName;
    public UILabel m_TeamName;
    public UILabel m_BirthDate;
    public UILabel m_BirthPlace;
    public UILabel m_Debut;
    public UILabel m_HtWt;

    public FillableBar m_Power;
    public FillableBar m_Contact;
    public PlayerHeadSimpleTexture m_playerHead;
    public PlayerHead m_teamLogo;
    public UISprite m_leagueIcon;
    public UISprite m_tierIcon;

    public UILabel	 m_handedness;

    public GameObject m_lockedIcon;
    public UILabel[] m_textToAlterForLock;
    public UISprite m_glow;

    public ConsumablesPriceTag m_priceTag;

    private bool m_signed;
    private int m_cost;
    /// <summary>
    /// Both ids stay at -1 until a caller assigns them.
    /// </summary>
    private int m_playerId = -1;

    private int m_cardNumber = -1;

    public int		PlayerId
    {
        get {return m_playerId;}
        set { m_playerId = value; }
    }

    public bool Signed
    {
        get {return m_signed;}
    }

    string[] m_tierSpriteNames = new string[] {"TierGold", "TierSilver", "TierBronze"};
    public UISprite m_tabSprite;
    public UILabel m_tabLabel;

    public string PlayerName
    {
        set { m_PlayerName.text = value; }
    }

    public string TeamName
    {
        set { m_TeamName.text = value; }
    }

    public int BirthDate
    {
        set
        {
            // The value is packed as yyyymmdd: the last two digits are the day, the next two the
            // month, and what remains the year. A zero or out-of-range part makes the DateTime
            // constructor throw.
            int day = value % 100;
            value /= 100;
            int month = value % 100;
            value /= 100;
            int year = value;

            System.DateTime date = new System.DateTime(year, month, day);

            m_BirthDate.text = date.ToString("MMM dd, yyyy");
        }
    }

    public string BirthPlace
    {
        set { m_BirthPlace.text = value; }
    }

    public int Debut
    {
        set
        {
            // Uses the same yyyymmdd decoding as BirthDate.
            int day = value % 100;
            value /= 100;
            int month = value % 100;
            value /= 100;
            int year = value;

            System.DateTime date = new System.DateTime(year, month, day);

            m_Debut.text = date.ToString("MMM dd, yyyy");
        }
    }

    public void SetHtWt(int height, int weight)
    {
        // Height is in inches, so 74 gives 6 feet 2 inches.
        int feet = height / 12;
        int inches = height % 12;

        m_HtWt.text = string.Format("Ht/Wt{0}-{1}, {2} lbs",feet, inches, weight);
    }

    public int Power
    {
        set
        {		
            // The same integer drives both the fill percentage and the label text.
            m_Power.SetFillByPercent(value);
            m_Power.SetLabel("POWER: "+value.ToString());
        }
    }

    public int Contact
    {
        set
        {
            m_Contact.SetFillByPercent(value);
            m_Contact.SetLabel("CONTACT: "+value);
        }
    }

    public void SetHead(string head, int year)
    {
        m_playerHead.SetHead(head, year);
    }

    public void SetHead(ObjectPersistence.Player player)
    {
        m_playerHead.SetHead(player);
    }

    public void SetTeamLogo(string logo)
    {
        m_teamLogo.SetHead(logo);
    }

    public int Tier
    {
        set
        {
            // Tier is 1-based: 1 selects TierGold, 2 TierSilver and 3 TierBronze. Any other value
            // falls outside the array and throws.
            m_tierIcon.spriteName = m_tierSpriteNames[value - 1];
        }
    }

    public int CardNumber
    {
        set { m_cardNumber = value; }
        get { return m_cardNumber;}
    }

    public string Handedness
    {
        set { m_handedness.text = value;}
    }

    public void SetSigned(bool signed)
    {
        m_signed = signed;
        string tabText = "SIGNED";
        Color tabColor = new Color(0.294f, 0.784f, 0.91f);

        // A signed card has its BoxCollider disabled, so it stops receiving collider hits.
        GetComponent<BoxCollider>().enabled = !signed;

        // The defaults above are the signed look; an unsigned card swaps in grey and the UNSIGNED
        // text.
        if (m_signed == false)
        {
            tabText = "UNSIGNED";
            tabColor = new Color(0.41f, 0.41f, 0.41f);
        }

        // The price tag shows only on unsigned cards.
        m_priceTag.gameObject.SetActive(!m_signed);
        m_tabSprite.color = tabColor;
        m_tabLabel.text = tabText;
    }

    public void SetCentered(bool centered)
    {
        if (centered == true)
        {
            // The centered card's glow is at full alpha, and every other card's at half.
            m_glow.alpha = 1;
        }
        else
        {
            m_glow.alpha = 0.5f;
        }
    }

    public int Cost
    {
        get { return m_cost; }
        set 
        {
            m_cost = value;
            // Cost is always displayed as a SeltaLor price.
            m_priceTag.SetState(Currency.Type.SeltaLor, m_cost);
        }
    }
}
