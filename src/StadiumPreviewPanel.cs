/*
 * Fills a stadium preview from a head-to-head game's stadium ID and tournament name, and shows or
 * hides itself on request.
 */
using UnityEngine;

public class StadiumPreviewPanel : MonoBehaviour {

	[SerializeField] private UITexture previewTexture;
	[SerializeField] private UILabel stadiumNameLabel;
	[SerializeField] private UILabel tournamentNameLabel;
	
	public void SetTournamentData(HeadToHeadGame game) {
		previewTexture.mainTexture = ContentManagementSystem.CMS_Stadium.GetStadiumTexture(game.stadium_id, "full");
		// The stadium name gets an "@ " prefix, and the tournament name is uppercased.
		stadiumNameLabel.text = string.Format("@ {0}", DatabaseManager.StadiumDB.GetStadiumNameFromID(game.stadium_id));
		tournamentNameLabel.text = game.tournament_name.ToUpper();
	}

	public void Show() {
		NGUITools.SetActive(gameObject, true);
	
	}

	public void Hide() {
		NGUITools.SetActive(gameObject, false);
	
	}

}
