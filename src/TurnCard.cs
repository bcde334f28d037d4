/*
 * Fills in one card of a list of turn-based games: header, both players' heads and team logos, a
 * user name and a page counter. It also routes taps on the card and its delete header to a message
 * target. Call order matters: setting PlayerTurnIdx to 1 clears the card's own tap target, so a
 * later SetMessageTarget makes the card tappable again. SetGameCompleteHeader hides the delete
 * header and shifts the header each time it runs.
 */
using CYVERA.Network;
using UnityEngine;

public class TurnCard : MonoBehaviour
{
    [SerializeField]
    public UILabel m_headerText;

    [SerializeField]
    public UISprite m_headerIcon;

    [SerializeField]
    public UISprite m_headerBacking;

    [SerializeField]
    public PlayerHeadSimpleTexture m_player1Head;

    [SerializeField]
    public PlayerHead m_player1Logo;

    [SerializeField]
    public PlayerHeadSimpleTexture m_player2Head;

    [SerializeField]
    public PlayerHead m_player2Logo;

    [SerializeField]
    public UILabel m_userNameLabel;

    [SerializeField]
    public UILabel m_pageLabel;

    [SerializeField]
    public GameObject m_header;

    [SerializeField]
    public GameObject m_deleteHeader;

    private int m_player1Id;
    private int m_player2Id;
    private int m_playerTurnIdx;

    private string m_userName;
    

    public int GameID { get; set; }

    public GameInfo GameInfo { get; set; }

    public int Player1Id
    {
        get { return m_player1Id; }
        set { m_player1Id = value; }
    }

    public int Player2Id
    {
        get { return m_player2Id; }
        set { m_player2Id = value; }
    }

    public int PlayerTurnIdx
    {
        get { return m_playerTurnIdx; }
        set
        {
            m_playerTurnIdx = value;

            // Only a value of 1 changes the card, to the their-turn look with taps on the card
            // disabled; any other value is only stored and leaves the header as it was.
            if(m_playerTurnIdx == 1)
            {
                m_headerText.text = "THEIR TURN";
                m_headerIcon.spriteName = "TheirTurnIcon";
                m_headerBacking.spriteName = "TabOverlay_Blue";

                gameObject.GetComponent<UIButtonMessage>().target = null;
            }
        }
    }

    public string UserName 
    { 
        get { return m_userName; }
        set
        {
            m_userName = value;
            m_userNameLabel.text = m_userName;
        }
    }

    public void SetCardNumber(int cardNumber, int total)
    {
        // Card 2 of 5 shows "2/5".
        m_pageLabel.text = string.Format("{0}/{1}", cardNumber, total);
    }

    public void SetGameCompleteHeader()
    {
        m_headerText.text = "RESULTS";
        m_headerText.color = new Color(0.9f, 1.0f, 0.3f, 1.0f);
        m_headerIcon.spriteName = "YourTurnIcon";        
        m_headerBacking.spriteName = "TabOverlay_Orange";
        m_headerBacking.color = Color.green;

        m_deleteHeader.SetActive(false);

        Vector3 pos = m_header.transform.localPosition;
        // The shift is relative, so calling this twice moves the header 42 units in total.
        pos.x += 21;

        m_header.transform.localPosition = pos;
    }

    public void SetPlayerHeads(string p1, int p1Year, string p2, int p2Year)
    {
        m_player1Head.SetHead(p1, p1Year);
        m_player2Head.SetHead(p2, p2Year);
    }

    public void SetTeamLogos(string t1, string t2)
    {
        // Only an empty name hides a logo; any other value, null included, is passed on to
        // SetHead.
        if (t1 == string.Empty)
        {
            m_player1Logo.SetActive(false);
        }
        else
        {
            m_player1Logo.SetActive(true);
            m_player1Logo.SetHead(t1, false);
        }

        if (t2 == string.Empty)
        {
            m_player2Logo.SetActive(false);
        }
        else
        {
            m_player2Logo.SetActive(true);
            m_player2Logo.SetHead(t2, false);
        }
    }

    public void SetMessageTarget(GameObject messageTarget)
    {
        // The card and its delete header send to the same target.
        gameObject.GetComponent<UIButtonMessage>().target = messageTarget;
        m_deleteHeader.GetComponent<UIButtonMessage>().target = messageTarget;
    }
}
