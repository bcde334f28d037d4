/// <summary>
/// The outcome a popup button reports; PopupFactory gives each button one.
/// </summary>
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
