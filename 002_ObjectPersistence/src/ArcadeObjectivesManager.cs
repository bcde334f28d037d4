// Arcade objectives: whether the game is played with boosts, and what a home run hit.
public class ArcadeObjectivesManager
{
	public enum BallHitObject { NONE }

	public enum Difficulty { e_Easy, e_Medium, e_Hard }

	private static ArcadeObjectivesManager instance;

	public static ArcadeObjectivesManager Instance { get { return instance ?? (instance = new ArcadeObjectivesManager()); } }

	public bool UsedConsumables { get; set; }

	public void EvaluateConsumableUsed(int consumableId, int stadiumId)
	{
		UsedConsumables = true;
	}
}
