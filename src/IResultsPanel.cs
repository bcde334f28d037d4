/// <summary>
/// Contract for results panels that add earned coins or SeltaLor.
/// </summary>
public interface IResultsPanel
{
	void IncreaseEarnings(int earnings);
	void IncreaseSeltaLor(int earnings);
}
