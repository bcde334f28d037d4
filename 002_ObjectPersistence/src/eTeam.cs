// The teams (and the all-star leagues) a uniform asset is made for.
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
