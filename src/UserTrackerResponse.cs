/*
 * Parses a user tracking reply into a status and the tracked user built from the "tracked_user"
 * object, which is parsed whatever the result.
 */
using CYVERA;
using CYVERA.Network;

/// <summary>
/// Provides a response for when the application tracks a user.
/// </summary>
public class UserTrackerResponse : IServerResponse {
	/// <summary>
	/// Success is an alias for ResponseStatus.Succeeded.
	/// </summary>
	public static class eStatus { public const ResponseStatus Success = ResponseStatus.Succeeded; }

	public ResponseStatus Status  { get; set; }
    public UserTracker UserTrackerData { get; set; }

	public static UserTrackerResponse CreateFromSFSObject (Sfs2X.Entities.Data.ISFSObject sfsRep) {
		string result = sfsRep.GetUtfString ("result");
		ResponseStatus status = ResponseStatus.Succeeded;
		if( result != "ok" ) {
			status = ResponseStatus.Failed;
		}

        // There is no catch around this call, so an exception thrown while building the
        // UserTracker propagates to the caller.
        UserTracker trackerData = UserTracker.CreateFromSFSObject( sfsRep.GetSFSObject("tracked_user") );

		UserTrackerResponse response = new UserTrackerResponse () {
			Status = status,
            UserTrackerData = trackerData
		};

		return response;
	}
}
