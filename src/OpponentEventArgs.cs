using System;

using Sfs2X.Entities.Data;

/*
 * Opponent event argument. This object is the unit of message passing that is sent around as events.
 * Each event has it's own usage of this object, but the OpponentName is always set.
 */
public class OpponentEventArgs : EventArgs
{
	/// <summary>
	/// OpponentName is set only here; the private setter keeps it fixed afterwards.
	/// </summary>
	public OpponentEventArgs(string opponentName)
	{
		this.OpponentName = opponentName;
	}

	public string OpponentName { get; private set; }
}

/*
 * This class holds the list of opponents that is returned by the server. List of tuples
 * of opponent name, wins, and losses.
 */
public class OpponentListEventArgs : EventArgs
{
	public OpponentListEventArgs(ISFSArray opponents)
	{
		// The array is stored as passed, with no copy taken.
		Opponents = opponents;
	}
	
	public ISFSArray Opponents { get; private set; }
} // opponent list event args
