/*
 * Turns a server reply to a derby entry request into an EnterDerbyResponse, logging the raw dump
 * first, then reading the game ID on success or the optional full flag on failure.
 */
using CYVERA;
using UnityEngine;

/// <summary>
/// Provides a response for when the application enters a derby.
/// </summary>
public class EnterDerbyResponse : IServerResponse {

	public ResponseStatus Status  { get; set; }

	public int GameID { get; set; }
	public bool IsFull { get; set; }

	public static EnterDerbyResponse CreateFromSFSObject (Sfs2X.Entities.Data.ISFSObject sfsRep) {
		Debug.Log("EnterDerbyResponse sfsRep: " + sfsRep.GetDump());
		string result = sfsRep.GetUtfString ("result");
		ResponseStatus status = ResponseStatus.Succeeded;
		int gameID = -1;
		bool isFull = false;
		// Any result other than "ok", including a null one, counts as failure, and GameID then
		// stays at -1.
		if( result != "ok" ) {
			status = ResponseStatus.Failed;
			if( sfsRep.ContainsKey("full") ) {
				isFull = sfsRep.GetBool("full");
			}
		} else {
			gameID = sfsRep.GetInt("game_id");
		}

		EnterDerbyResponse response = new EnterDerbyResponse () {
			GameID = gameID,
			Status = status,
			IsFull = isFull
		};

		return response;
	}
}
