using CYVERA;

/// <summary>
/// Provides a generic status response for most network calls.
/// </summary>
public class GenericResponse : IServerResponse {

	public ResponseStatus Status  { get; set; }

	/// <summary>
	/// Any result other than exactly "ok" counts as Failed.
	/// </summary>
	public static GenericResponse CreateFromSFSObject (Sfs2X.Entities.Data.ISFSObject sfsRep) {
		string result = sfsRep.GetUtfString ("result");
		ResponseStatus status = ResponseStatus.Succeeded;
		if( result != "ok" ) {
			status = ResponseStatus.Failed;
		}

		GenericResponse response = new GenericResponse () {
			Status = status
		};

		return response;
	}
}
