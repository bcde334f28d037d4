// The button a popup was closed with; None while it waits.
public enum PopupResult
{
	None,
	OK,
	Cancel,
	Yes,
	No,
	Later,
	Ad
}
