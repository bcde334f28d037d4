/*
 * Wraps a reply with a list of tournament players. Status is Succeeded when the result is "ok" and
 * Failed otherwise.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace CYVERA.Network
{
	public class TournamentPlayerResponse : IServerResponse
	{
		public ResponseStatus Status { get; set; }
		public List<TournamentPlayer> TournamentPlayerData { get; set; }

		public static TournamentPlayerResponse CreateFromSFSObject(ISFSObject sfsRep)
		{
			TournamentPlayerResponse response = new TournamentPlayerResponse();
			response.Status = sfsRep.GetUtfString("result") == "ok" ? ResponseStatus.Succeeded : ResponseStatus.Failed;
			ISFSArray players = sfsRep.GetSFSArray("players");
			// A missing players array still leaves Status as Succeeded, but TournamentPlayerData
			// stays null.
			if (response.Status == ResponseStatus.Succeeded && players != null)
			{
				response.TournamentPlayerData = players.ToList<TournamentPlayer>(TournamentPlayer.CreateFromSFSObject);
			}
			return response;
		}
	}
}
