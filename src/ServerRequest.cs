/*
 * Represents one outstanding server call with a unique GUID string ID, an Active starting status
 * and an optional callback. Cancelling is passed on to the DerbyNetwork singleton.
 */
using System;
using CYVERA;
using UnityEngine;

public class ServerRequest {

	#region Constructors

	public ServerRequest() : this(null) {
	}

	
	public ServerRequest(Action<bool> requestAction) {
		
		Status = RequestStatus.Active;
		RequestAction = requestAction;
		ID = System.Guid.NewGuid().ToString();
	}
	#endregion

	#region Properties

	public RequestStatus Status { get; set; }
	public Action<bool> RequestAction  { get; set; }
	public string ID { get; private set; }

	#endregion

	#region Public Methods

	/// <summary>
	/// Cancels the server request.
	/// </summary>
	public void Cancel() {
		DerbyNetwork.Instance.CancelServerRequest(this);
	}

	#endregion
}
