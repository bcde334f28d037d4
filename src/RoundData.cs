/// <summary>
/// Plain record of a round's home run count and advancement outcome.
/// </summary>
public class RoundData
{
	public int HomeRuns;
	public int NextRound = -1;
	public bool AdvancedToNextRound;
}
