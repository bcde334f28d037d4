/*
 * A news message for a player, built either from a SmartFoxServer object or from the compact
 * semicolon-separated string that ToString writes. The string form keeps the three IDs, the event
 * type name and the timestamp as UTC ticks, but it leaves out the message text.
 */
using System;
using System.Globalization;
using Sfs2X.Entities.Data;

namespace CYVERA.Network
{
	public class PlayerMessage
	{
		public int MessageId { get; set; }
		public int PlayerId { get; set; }
		public int GameId { get; set; }
		public NewsEvent.eEventType Type { get; set; }
		public string Message { get; set; }
		public DateTime Timestamp { get; set; }

		public static PlayerMessage CreateFromSFSObject(ISFSObject sfsObject)
		{
			PlayerMessage message = new PlayerMessage();
			message.MessageId = sfsObject.GetInt("message_id");
			message.PlayerId = sfsObject.GetInt("player_id");
			message.GameId = sfsObject.GetInt("game_id");
			// Enum.Parse throws if the type string names no eEventType member.
			message.Type = (NewsEvent.eEventType)Enum.Parse(typeof(NewsEvent.eEventType), sfsObject.GetUtfString("type"));
			message.Message = sfsObject.GetUtfString("message");
			// RoundtripKind keeps the kind written in the text, so a timestamp ending in Z is read
			// as UTC.
			message.Timestamp = DateTime.Parse(sfsObject.GetUtfString("timestamp"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			return message;
		}

		public static PlayerMessage CreateFromString(string text)
		{
			// Expects at least five fields in ToString's order and throws on fewer. Message stays
			// null; for example, a last field of 0 gives DateTime.MinValue marked as UTC.
			string[] parts = text.Split(';');
			PlayerMessage message = new PlayerMessage();
			message.MessageId = int.Parse(parts[0]);
			message.PlayerId = int.Parse(parts[1]);
			message.GameId = int.Parse(parts[2]);
			message.Type = (NewsEvent.eEventType)Enum.Parse(typeof(NewsEvent.eEventType), parts[3]);
			message.Timestamp = new DateTime(long.Parse(parts[4]), DateTimeKind.Utc);
			return message;
		}

		public override string ToString()
		{
			// Local timestamps are converted to UTC before the ticks are taken, which matches the
			// Utc kind that CreateFromString assumes.
			return string.Join(";", MessageId, PlayerId, GameId, Type, Timestamp.ToUniversalTime().Ticks);
		}
	}
}
