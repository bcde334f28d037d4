/*
 * A player's online profile, read field by field from a SmartFoxServer object.
 */
using Sfs2X.Entities.Data;

namespace CYVERA.Network
{
	public class OnlinePlayer
	{
		public OnlinePlayer()
		{
			// ID starts at -1 rather than 0 until it is assigned.
			ID = -1;
		}

		public int ID { get; set; }
		public string CyveraNickname { get; set; }
		public int Rating { get; set; }
		public string OktaId { get; set; }
		public string FacebookID { get; set; }
		public bool IsBot { get; set; }

		/// <summary>
		/// Fills every property from the object's keys, reading the nickname and both external IDs
		/// as UTF strings and the bot flag as a bool.
		/// </summary>
		public static OnlinePlayer CreateFromSFSObject(ISFSObject sfsObject)
		{
			OnlinePlayer player = new OnlinePlayer();
			player.ID = sfsObject.GetInt("id");
			player.CyveraNickname = sfsObject.GetUtfString("cyvera_nickname");
			player.Rating = sfsObject.GetInt("rating");
			player.OktaId = sfsObject.GetUtfString("okta_id");
			player.FacebookID = sfsObject.GetUtfString("facebook_id");
			player.IsBot = sfsObject.GetBool("is_bot");
			return player;
		}
	}
}
