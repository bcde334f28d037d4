// The host's link to the game's UI: which button a tap presses, where typed text goes, and what `look` shows.
using System.Collections.Generic;
using UnityEngine;

public static class Buttons
{
	/// <summary>Presses the button wired to that handler; false when the scene wires none.</summary>
	public static bool Press(Component handlerOwner, string method) { return false; }

	public static bool Type(Component input, string text) { return false; }

	public static IEnumerable<string> Look() { yield break; }
}
