/*
 * Converts a score recording reply into a status, where "ok" means success, plus a flag copied
 * from an optional "disconnect" boolean.
 */
using CYVERA;

/// <summary>
/// Provides a response for when the application records a score.
/// </summary>
public class RecordScoreResponse : IServerResponse {
	public ResponseStatus Status  { get; set; }
    public bool HackDetected { get; set; }

	public static RecordScoreResponse CreateFromSFSObject (Sfs2X.Entities.Data.ISFSObject sfsRep) {
		string result = sfsRep.GetUtfString ("result");
		ResponseStatus status = ResponseStatus.Succeeded;
		if( result != "ok" ) {
			status = ResponseStatus.Failed;
		}

        bool hack = false;
        // Replies without "disconnect" leave the flag false. The flag does not depend on the
        // result, so a succeeded reply can still carry it.
        if (sfsRep.ContainsKey("disconnect"))
        {
            hack = sfsRep.GetBool("disconnect");
        }

		RecordScoreResponse response = new RecordScoreResponse () {
			Status = status,
            HackDetected = hack
		};

		return response;
	}
}
