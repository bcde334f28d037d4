/*
 * Adds a ShortString extension that gives a league's two-letter code; any league other than
 * National yields "AL".
 */
using UnityEngine;
using ObjectPersistence;

public static class TeamLeagueExtensions {
	public static string ShortString(this Team.eLeague league) {
		switch(league) {
			case Team.eLeague.American:
				return "AL";
			case Team.eLeague.National:
				return "NL";
			default:
				return "AL"; // handle "non-existent teams"
		}
	}
}
