/// <summary>
/// Gives derby code its own name for the succeeded response status.
/// </summary>
public static class DerbyResponseStatus
{
	public const ResponseStatus Success = ResponseStatus.Succeeded;
}
