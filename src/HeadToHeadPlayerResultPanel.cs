/*
 * Fills one player's result row: the winner and forfeit markers are switched on or off from the
 * player's flags, and the home run count and two distances (each followed by " ft") are written as
 * text.
 */
using UnityEngine;
public class HeadToHeadPlayerResultPanel : MonoBehaviour {

	[SerializeField] private UILabel hrTotalAmtLabel;
	[SerializeField] private UILabel distTotalAmtLabel;
	[SerializeField] private UILabel longestHrAmtLabel;
	[SerializeField] private GameObject winnerLabel;
	[SerializeField] private GameObject forfeitLabel;

    public void SetPlayerData( HeadToHeadGamePlayer player )
    {
    	NGUITools.SetActive ( winnerLabel, player.winner );
    	NGUITools.SetActive ( forfeitLabel, player.forfeit );
    	
    	hrTotalAmtLabel.text = player.hr_total.ToString ();
    	distTotalAmtLabel.text = player.distance_total.ToString () + " ft";
    	longestHrAmtLabel.text = player.max_distance.ToString() + " ft";
    	
    }
}
