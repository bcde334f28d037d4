/// <summary>
/// Outcome of a login attempt; Cancel is kept apart from Failure.
/// </summary>
public enum LoginResult
{
	Success,
	Cancel,
	Failure
}
