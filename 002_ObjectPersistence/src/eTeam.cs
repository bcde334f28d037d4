// The teams (and the all-star leagues) a uniform asset is made for.
public enum eTeam
{
	ARI, ATL, BAL, BOS, CHC, CWS, CIN, CLE, COL, DET,
	HOU, KC, LAA, LAD, MIA, MIL, MIN, NYM, NYY, OAK,
	PHI, PIT, SD, SF, SEA, STL, TB, TEX, TOR, WSH,
	AL, NL
}
