// Whose a uniform asset is: a team's, an All-Star Game's or a special event's.
public enum eUniformType
{
	Team,
	ASG,
	SpecialEvent
}
