/// <summary>
/// The button sets that PopupFactory.Build can put on a modal popup.
/// </summary>
public enum PopupButtons
{
	OK,
	Cancel,
	OKCancel,
	YesNo
}
