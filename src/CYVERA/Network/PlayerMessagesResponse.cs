/*
 * Turns a server reply into a status and a message list. The reply counts as Ok only when the
 * result is "ok" and a messages array is present.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace CYVERA.Network
{
	public class PlayerMessagesResponse
	{
		public NetworkLib.ResultStatus Status { get; set; }
		public List<PlayerMessage> Messages { get; set; }

		public static PlayerMessagesResponse CreateFromSFSObject(ISFSObject sfsRep)
		{
			PlayerMessagesResponse response = new PlayerMessagesResponse();
			ISFSArray messages = sfsRep.GetSFSArray("messages");
			response.Status = sfsRep.GetUtfString("result") == "ok" && messages != null ? NetworkLib.ResultStatus.Ok : NetworkLib.ResultStatus.Error;
			if (response.Status == NetworkLib.ResultStatus.Ok)
			{
				// Messages is built only here, so it stays null on Error and callers have to check
				// Status first.
				response.Messages = messages.ToList<PlayerMessage>(PlayerMessage.CreateFromSFSObject);
			}
			return response;
		}
	}
}
