/*
 * Parses a tournament reply and marks it Failed when the result is not "ok" or when building the
 * Tournament from the "tournament" object throws.
 */
using CYVERA;
using CYVERA.Network;

/// <summary>
/// Provides a response for when the application requests a Tournament.
/// </summary>
public class TournamentResponse : IServerResponse {
	public ResponseStatus Status  { get; set; }
    public Tournament TournamentData { get; set; }

	public static TournamentResponse CreateFromSFSObject (Sfs2X.Entities.Data.ISFSObject sfsRep) {
		string result = sfsRep.GetUtfString ("result");
		ResponseStatus status = ResponseStatus.Succeeded;
		if( string.IsNullOrEmpty( result ) || result != "ok" ) {
			status = ResponseStatus.Failed;
		}

        Tournament tournyData = null;
        // A parse is tried even when the result is not "ok". Any exception here is caught, which
        // leaves TournamentData null and Status Failed.
        try
        {
            tournyData = Tournament.CreateFromSFSObject(sfsRep.GetSFSObject("tournament"));
        }
        catch
        {
            status = ResponseStatus.Failed;
        }

		TournamentResponse response = new TournamentResponse () {
			Status = status,
            TournamentData = tournyData
		};

		return response;
	}
}
