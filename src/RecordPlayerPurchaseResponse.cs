/*
 * Converts a purchase recording reply into a status, where only "ok" succeeds, plus a flag set
 * only when the result is exactly "h".
 */
using CYVERA;

/// <summary>
/// Provides a response for when the application purchases something.
/// </summary>
public class RecordPlayerPurchaseResponse : IServerResponse {
	public ResponseStatus Status  { get; set; }
    public bool HackDetected { get; set; }

	public static RecordPlayerPurchaseResponse CreateFromSFSObject (Sfs2X.Entities.Data.ISFSObject sfsRep) {
		string result = sfsRep.GetUtfString ("result");
		ResponseStatus status = ResponseStatus.Succeeded;
		if( result != "ok" ) {
			status = ResponseStatus.Failed;
		}

        bool hack = false;
        // "h" is not "ok", so such a reply sets both Status to Failed and HackDetected to true.
        if (result == "h")
        {
            hack = true;
        }

		RecordPlayerPurchaseResponse response = new RecordPlayerPurchaseResponse () {
			Status = status,
            HackDetected = hack
		};

		return response;
	}
}
