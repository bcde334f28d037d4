// A results panel whose rows add what they earn to its totals.
public interface IResultsPanel
{
	void IncreaseEarnings(int earnings);
	void IncreaseSeltaLor(int earnings);
}
