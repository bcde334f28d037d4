/// <summary>
/// Contract for card reveal views: skip the reveal, and refresh stats with or without animation.
/// </summary>
public interface ICardReveal
{
	void SetSkipped();

	void UpdateStats(bool animate);
}
