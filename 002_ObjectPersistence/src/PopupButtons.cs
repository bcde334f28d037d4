// The buttons a modal popup offers.
public enum PopupButtons
{
	OK,
	Cancel,
	OKCancel,
	YesNo
}
