/*
 * Holds inspector-assigned labels, an icon sprite and a reward kind for one derby reward entry.
 * Start and Update are empty, so the component has no behaviour of its own.
 */
using UnityEngine;
using CYVERA.Analytics;

public class DerbyReward : MonoBehaviour {
    public enum eType {
        None,
        Coins,
        SeltaLor,
        Tickets,
        StatsNickname,
        StatsButton,
        Boost,
        Pack,
        Shard
    }

    public UILabel m_placeText;
    public UILabel m_amountText;
    public UISprite m_currencyIcon;
    public DerbyReward.eType m_type = DerbyReward.eType.None;

    // Use this for initialization
    void Start()
    {
    
    }
    
    // Update is called once per frame
    void Update()
    {
    
    }
}
