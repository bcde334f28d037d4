/// <summary>
/// A modal popup that also holds a public day number.
/// </summary>
public class DailyRewardPopup : ModalPopup
{
	public int day;
}
