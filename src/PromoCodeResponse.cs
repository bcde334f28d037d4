/*
 * Parses a promo code redemption reply: "ok" succeeds and copies the full code, while any other
 * result fails with reason Invalid, Used, or None when the result is unrecognised or missing.
 */
using CYVERA;

/// <summary>
/// Provides a response for when the application redeems a promo code.
/// </summary>
public class PromoCodeResponse : IServerResponse {

	public enum CodeFailReason { None, Invalid, Used }
	
	public ResponseStatus Status { get; set; }
	public CodeFailReason FailReason { get; set; }
	
	public string FullCode { get; set; }
	
	public static PromoCodeResponse CreateFromSFSObject (Sfs2X.Entities.Data.ISFSObject sfsRep) {
		
		PromoCodeResponse response = new PromoCodeResponse();

		string result = sfsRep.GetUtfString ("result");
		
		ResponseStatus status = ResponseStatus.Succeeded;
		
		CodeFailReason failReason = CodeFailReason.None;
		
		// A missing or empty result fails here too, and an unknown value such as "expired" gives
		// Failed with reason None.
		if( string.IsNullOrEmpty(result) || result != "ok" ) {
			status = ResponseStatus.Failed;
			
			if( result == "invalid" ) {
				failReason = CodeFailReason.Invalid;
			}
			else if( result == "used" ) {
				failReason = CodeFailReason.Used;
			}
		}
		
		// On failure FullCode is left null.
		if( status == ResponseStatus.Succeeded ) {
			
			response.FullCode = sfsRep.GetUtfString("code");
		}
		
		response.Status = status;
		response.FailReason = failReason;
		
		return response;
	}
}
