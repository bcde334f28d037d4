/// <summary>
/// A bat of the early bat list: its kind, ratings, energy, how many swings it lasts (-1: for ever) and price.
/// </summary>
public struct Bat
{
	public string type;
	public int power;
	public int contact;
	public int energy;
	public int durability;
	public int cost;
}
