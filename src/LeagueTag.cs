/*
 * Colours and labels a league badge: SetInfo picks the backing and text colours for the American
 * or National league and writes the league's short name.
 */
using ObjectPersistence;
using UnityEngine;

public class LeagueTag : MonoBehaviour {

    [SerializeField] private Color NLBackingColour;

    [SerializeField] private Color ALBackingColour;

    [SerializeField] private Color NLTextColour;

    [SerializeField] private Color ALTextColour;

    [SerializeField] private UISprite leagueSprite;

    [SerializeField] private UILabel leagueName;

    public void SetInfo(Team.eLeague league)
    {
        // Any other league value keeps the colours the badge already has, but the text is still
        // replaced with that league's short string.
        switch (league)
        {
        case Team.eLeague.American:
            leagueSprite.color = ALBackingColour;
            leagueName.color = ALTextColour;
            break;
        case Team.eLeague.National:
            leagueSprite.color = NLBackingColour;
            leagueName.color = NLTextColour;
            break;
        }

        leagueName.text = league.ShortString();
    }

}
