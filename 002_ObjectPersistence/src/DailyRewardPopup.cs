// A modal popup telling the day of the player's daily reward streak, closed by collecting (OK).
public class DailyRewardPopup : ModalPopup
{
	public int day;
}
