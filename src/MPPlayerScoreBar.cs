/*
 * Score bar shown during a head-to-head game, with two score outputs (index 0 for the local
 * player, 1 for the opponent), a game clock and a network warning icon. InitScorePanel fills both
 * outputs, sets the clock and hides the warning. The handlers then refresh scores and clock as
 * game data or time updates arrive.
 */
using UnityEngine;

public class MPPlayerScoreBar : MonoBehaviour {
     
     [SerializeField] private Clock gameClock;
	 [SerializeField] private GameObject networkWarningIcon;
	 [SerializeField] private MPPlayerScoreOutput[] playerScores;
	 
     int hrTotal = 0, distanceTotal = 0, longestHr = 0;
     int oppHrTotal = 0, oppDistanceTotal = 0, oppLongestHr = 0;
    
     Texture playerTexture;
     Texture opponentTexture;

    
    public void InitScorePanel( HeadToHeadGame game )
    {
	    // Both indices 0 and 1 are needed; with fewer outputs it logs an error instead of filling
	    // them, but the clock is still set.
	    if( playerScores.Length > 1 )
	    {
			playerScores[0].SetPlayerData( game.GetLocalPlayer() );
			playerScores[1].SetPlayerData( game.GetOpponentPlayer() );
		}
		else
		{
			Debug.LogError("--> PLAYER PANELS MISSING!!!");
		}


		gameClock.ShowTime( game.SecondsRemaining );
		
		NGUITools.SetActive( networkWarningIcon, false );
    }
    
    public void GameDataUpdateHandler( HeadToHeadGame game )
    {
    	HeadToHeadGamePlayer thisPlayer = game.players[ game.localPlayerId ];
    	
		// The update handler indexes outputs 0 and 1 directly, so it relies on the same two
		// outputs InitScorePanel checks for.
		playerScores[ 0 ].UpdatePlayerScore( game.GetLocalPlayer() );
		playerScores[ 1 ].UpdatePlayerScore( game.GetOpponentPlayer() );
		
		gameClock.ShowTime( game.SecondsRemaining );
    }
    
    
    public void GameTimeUpdateHandler( int timeRemaining)
    {
    	gameClock.ShowTime( timeRemaining );
    }

	public void ShowNetworkWarning( bool show )
	{
		NGUITools.SetActive (networkWarningIcon, show );
	}
}
