/// <summary>
/// Modal popup that also carries a Facebook ID.
/// </summary>
public class ChallengePopup : ModalPopup
{
	public string facebookId;
}
