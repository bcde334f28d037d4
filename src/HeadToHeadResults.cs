/*
 * Results screen for a finished head-to-head game. When the transition in completes, it reveals
 * the panel and reads the game from MultiplayerManager.Instance.CompletedGame. It then fills one
 * result panel per game player and sets the pack line. Continue returns to the front end.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeadToHeadResults : ScreenBase
{	
	[SerializeField] private GameObject panel;
	[SerializeField] private HeadToHeadPlayerResultPanel[] playerPanels;
	[SerializeField] private UILabel earnedPackLabel;

    public override void OnAwake()
    {
        
    }

    protected override void OnShow()
    {
   		base.OnShow();
    }

    public override void TransitionIn()
    {
        base.TransitionIn();
    }

    public override void TransitionInComplete()
    {
        base.TransitionInComplete();
        
        NGUITools.SetActive(panel, true);
		ShowGameResult ( MultiplayerManager.Instance.CompletedGame );
        
    }

    public override void TransitionOut()
    {
        base.TransitionOut();
    }

    public override void TransitionOutComplete()
    {
        base.TransitionOutComplete();
    }

    public void OnContinueClick()
    {
        ScreenManager.LoadToFrontEnd();
    }
	
	
	public void ShowGameResult ( HeadToHeadGame game )
	{
		int panelCount = 0;
		foreach( KeyValuePair<int, HeadToHeadGamePlayer> kvp in game.players )
		{
			playerPanels[panelCount].SetPlayerData ( kvp.Value );
			panelCount++;
			// Stops once every serialized panel has been filled, so extra players are skipped
			// instead of indexing past the array; with fewer players than panels, the remaining
			// panels are left untouched.
			if( panelCount >= playerPanels.Length )
				break;
		}
		
		// The pack line is filled only when the local player won and a pack was awarded; otherwise
		// it is cleared so text from an earlier game does not stay on screen.
		if ( game.LocalPlayerVictory() && game.VictoryPack != null)
		{			
			earnedPackLabel.text = "Earned Pack: " + game.VictoryPack.PackName;
		}
		else
		{
			earnedPackLabel.text = string.Empty;
		}
		
	}
	
}
