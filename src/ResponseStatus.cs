/// <summary>
/// Whether a response failed or succeeded; OK has the same value as Succeeded.
/// </summary>
public enum ResponseStatus
{
	Failed,
	Succeeded,
	OK = Succeeded
}
