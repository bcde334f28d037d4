/// <summary>
/// Three uniform kinds: Team, ASG and SpecialEvent.
/// </summary>
public enum eUniformType
{
	Team,
	ASG,
	SpecialEvent
}
