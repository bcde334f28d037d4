/*
 * Fills a game info panel: one player info panel per game player, stopping when the panels run
 * out, plus a stadium label that reads LOADING... above the stadium name looked up from the game's
 * stadium id.
 */
using UnityEngine;

public class MPGameInfoPanel : MonoBehaviour {

	[SerializeField] private UILabel stadiumNameLabel;
	[SerializeField] private MPGamePlayerInfoPanel[] playerInfoPanels;

    public void SetGameInfo( HeadToHeadGame game )
    {
    	int ct = 0;
    	foreach( System.Collections.Generic.KeyValuePair<int, HeadToHeadGamePlayer> kvp in game.players )
    	{
    		playerInfoPanels[ct].SetPlayerInfo ( kvp.Value );
    		ct++;
    		
    		if( ct >= playerInfoPanels.Length )
    		{
    			break;
    		}
    		
    	}
    	
    	stadiumNameLabel.text = "LOADING...\n" + DatabaseManager.StadiumDB.GetStadiumNameFromID ( game.stadium_id );
    }
}
