/*
 * Thin wrapper over ArcadeObjectivesManager's static lookup that passes the difficulty as its
 * integer value.
 */
namespace ObjectPersistence
{
	public class ObjectivesDB
	{
		public ObjectiveDataGroup GetActiveObjective(ArcadeObjectivesManager.Difficulty difficulty, int stadiumId)
		{
			return ArcadeObjectivesManager.GetActiveObjective((int)difficulty, stadiumId);
		}

		public bool IsStadiumSupported(int stadiumId)
		{
			// Counts a stadium as supported when difficulty 0 has an active objective there.
			return ArcadeObjectivesManager.GetActiveObjective(0, stadiumId) != null;
		}
	}
}
