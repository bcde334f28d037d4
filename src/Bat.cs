/// <summary>
/// Plain value record of a bat's type name, its four numeric stats and its cost.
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
