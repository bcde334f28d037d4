// Which of a team's uniforms a uniform asset is.
public enum eUniform
{
	ASG,
	Home,
	Away,
	ClassicHome,
	ClassicAway,
	Alternate,
	AlternateAway,
	Alternate02,
	Alternate03
}
