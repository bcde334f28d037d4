/// <summary>
/// Extension methods on NewsEvent.eEventType. IsMPEvent tests membership in a fixed set of six MP
/// types. DisplayString builds a message from positional args for four types and returns the fixed
/// unsupported-type text for any other type.
/// </summary>
public static class NewsEventExtensions
{
	public static bool IsMPEvent(this NewsEvent.eEventType eventType)
	{
		return eventType == NewsEvent.eEventType.MPMessageRecieved ||
			eventType == NewsEvent.eEventType.MPGameCreated ||
			eventType == NewsEvent.eEventType.MPGameComplete ||
			eventType == NewsEvent.eEventType.MPRoundComplete ||
			eventType == NewsEvent.eEventType.MPBumpedBelowCutline ||
			eventType == NewsEvent.eEventType.MPBelowCutlineLastMinutes;
	}

	public static string DisplayString(this NewsEvent.eEventType eventType, params string[] args)
	{
		string message = "eEventType unsupported type";

		switch (eventType)
		{
			case NewsEvent.eEventType.Leaderboard_Overtaken:
				message = string.Format ("Overtaken by {0} on {1} Leaderboard. Challenge now!", args [0], args [1]);
				break;
			case NewsEvent.eEventType.MPGameCreated:
				message = string.Format ("Challenged by {0} in {1}", args [0], args [1]);
				break;
			case NewsEvent.eEventType.MPRoundComplete:
				// The args are swapped here. For example, args ("P1","Classic") gives "Your turn
				// in Classic against P1". Each supported case reads two args, so fewer throws
				// IndexOutOfRangeException.
				message = string.Format ("Your turn in {0} against {1}", args [1], args [0]);
				break;
			case NewsEvent.eEventType.MPGameComplete:
				message = string.Format ("Completed {0} game against {1}. Check results!", args [1], args [0]);
				break;
			default:
				message = "eEventType unsupported type";
				break;
		}

		return message;
	}
}
