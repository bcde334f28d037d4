// A modal popup inviting the player to an opponent's game, with the opponent's Facebook picture id.
public class ChallengePopup : ModalPopup
{
	public string facebookId;
}
