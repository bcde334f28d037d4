/// <summary>
/// Seven team values, listed by short code.
/// </summary>
public enum eTeam
{
	BAY,
	FRS,
	LKS,
	RIV,
	GWY,
	AL,
	NL
}
