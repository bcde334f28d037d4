// Stand-in for the game's own SmartFox server extension: answers the client's requests from what they carry and what
// earlier requests of the run stored (players, nicknames, promo codes, user trackers, purchases, messages, games, tournaments).
// Sign-in services (Facebook, CYVERA account) refuse.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Sfs2X.Entities.Data;

namespace Sfs2X.Server.Game
{
	public partial class GameServerStandIn
	{
		public class Player
		{
			public int Id;
			public string Nickname = string.Empty;
			public int Rating = 1500;
			public bool IsBot;
			public readonly SFSObject Tracker = new SFSObject();
			public readonly List<ISFSObject> Purchases = new List<ISFSObject>();
			public readonly List<ISFSObject> Messages = new List<ISFSObject>();
			public readonly Dictionary<string, Record> Records = new Dictionary<string, Record>();
		}

		public class Record
		{
			public int Wins, Losses, BestHrTotal;
			public float BestHrDistance;
		}

		readonly SfsServerStandIn server;
		readonly Dictionary<string, Player> playersByLogin = new Dictionary<string, Player>();
		readonly List<Player> players = new List<Player>();
		readonly HashSet<string> redeemedCodes = new HashSet<string>();
		int lastMessageId;

		public IList<Player> Players { get { return players.AsReadOnly(); } }

		[ModuleInitializer]
		internal static void InstallOnDefaultServer() { Install(SfsServerStandIn.Instance); }

		// Registers the game's handlers on that server; each server keeps its own run's data.
		public static GameServerStandIn Install(SfsServerStandIn server) { return new GameServerStandIn(server); }

		GameServerStandIn(SfsServerStandIn server)
		{
			this.server = server;
			server.LoginHandler = Login;
			server.AddRequestHandler("save_nickname", SaveNickname);
			server.AddRequestHandler("redeem_promo_code", RedeemPromoCode);
			server.AddRequestHandler("facebook_login", (s, p) => Refuse("facebook sign-in is not available"));
			server.AddRequestHandler("cyvera_login", (s, p) => Refuse("CYVERA account sign-in is not available"));
			server.AddRequestHandler("update_user_tracker", UpdateUserTracker);
			server.AddRequestHandler("get_user_tracker", (s, p) => TrackerReply(Of(s)));
			server.AddRequestHandler("record_player_purchase", RecordPurchase);
			server.AddRequestHandler("get_player_messages", GetPlayerMessages);
			server.AddRequestHandler("get_admin_config", (s, p) => AdminConfig(Of(s)));
			InstallHeadToHead();
			InstallTournaments();
		}

		// The device's login name keeps its player for the run; a nickname the device kept comes back with it when free.
		ISFSObject Login(SfsServerStandIn.Session session, ISFSObject parameters)
		{
			Player player;
			if (!playersByLogin.TryGetValue(session.User.Name, out player))
			{
				player = NewPlayer(false);
				playersByLogin[session.User.Name] = player;
			}
			string nickname = parameters.GetUtfString("cyvera_nickname");
			if (player.Nickname.Length == 0 && !string.IsNullOrEmpty(nickname) && !players.Any(o => string.Equals(o.Nickname, nickname, StringComparison.OrdinalIgnoreCase)))
				player.Nickname = nickname;
			session.Properties["player"] = player;
			return PlayerInfo(player);
		}

		Player NewPlayer(bool bot)
		{
			Player player = new Player { Id = players.Count + 1, IsBot = bot };
			players.Add(player);
			return player;
		}

		static Player Of(SfsServerStandIn.Session session) { return (Player)session.Properties["player"]; }

		static ISFSObject PlayerInfo(Player player)
		{
			ISFSObject o = new SFSObject();
			o.PutInt("id", player.Id);
			o.PutUtfString("cyvera_nickname", player.Nickname);
			o.PutInt("rating", player.Rating);
			o.PutBool("is_bot", player.IsBot);
			return o;
		}

		static ISFSObject Result(string result)
		{
			ISFSObject o = new SFSObject();
			o.PutUtfString("result", result);
			return o;
		}

		static ISFSObject Refuse(string reason)
		{
			ISFSObject o = Result("failed");
			o.PutUtfString("reason", reason);
			return o;
		}

		ISFSObject SaveNickname(SfsServerStandIn.Session session, ISFSObject p)
		{
			string nickname = (p.GetUtfString("cyvera_nickname") ?? string.Empty).Trim();
			Player player = Of(session);
			if (nickname.Length < 4 || nickname.Length > 20)
				return Refuse("length");
			if (players.Any(o => o != player && string.Equals(o.Nickname, nickname, StringComparison.OrdinalIgnoreCase)))
				return Refuse("taken");
			player.Nickname = nickname;
			ISFSObject reply = Result("ok");
			reply.PutUtfString("cyvera_nickname", nickname);
			return reply;
		}

		// A campaign's codes start with its id; a unique code is good once, a social code once per player.
		ISFSObject RedeemPromoCode(SfsServerStandIn.Session session, ISFSObject p)
		{
			string campaign = (p.GetUtfString("campaign_id") ?? string.Empty).ToUpperInvariant();
			string code = (p.GetUtfString("code") ?? string.Empty).ToUpperInvariant();
			bool social = p.GetBool("social");
			if (code.Length == 0 || (!social && (campaign.Length == 0 || !code.StartsWith(campaign))))
				return Result("invalid");
			string key = social ? Of(session).Id + ":" + code : code;
			if (!redeemedCodes.Add(key))
				return Result("used");
			ISFSObject reply = Result("ok");
			reply.PutUtfString("code", code);
			return reply;
		}

		ISFSObject UpdateUserTracker(SfsServerStandIn.Session session, ISFSObject p)
		{
			Player player = Of(session);
			foreach (string key in p.GetKeys())
				player.Tracker.Put(key, p.Get(key));
			return TrackerReply(player);
		}

		ISFSObject TrackerReply(Player player)
		{
			ISFSObject tracked = SFSObject.NewFromBinaryData(player.Tracker.ToBinary());
			tracked.PutInt("ut_id", player.Id);
			tracked.PutInt("user_id", player.Id);
			tracked.PutInt("reimb_coins", 0);
			tracked.PutInt("reimb_seltalor", 0);
			tracked.PutBool("hack_detected", false);
			ISFSObject reply = Result("ok");
			reply.PutSFSObject("tracked_user", tracked);
			return reply;
		}

		ISFSObject RecordPurchase(SfsServerStandIn.Session session, ISFSObject p)
		{
			Of(session).Purchases.Add(p);
			return Result("ok");
		}

		// A message to a player: kept for the news feed and the inbox, and pushed at once if he is connected.
		void PostMessage(Player to, int gameId, string type, string title, string text)
		{
			ISFSObject m = new SFSObject();
			m.PutInt("message_id", ++lastMessageId);
			m.PutInt("player_id", to.Id);
			m.PutInt("game_id", gameId);
			m.PutUtfString("type", type);
			m.PutUtfString("title", title);
			m.PutUtfString("message", text);
			m.PutUtfString("timestamp", DateTime.UtcNow.ToString("o"));
			to.Messages.Add(m);
			foreach (SfsServerStandIn.Session s in server.Sessions.Where(s => s.IsConnected && s.Properties.ContainsKey("player") && Of(s) == to).ToList())
				s.Send("admin_config", AdminConfig(to));
		}

		ISFSObject GetPlayerMessages(SfsServerStandIn.Session session, ISFSObject p)
		{
			ISFSArray list = new SFSArray();
			foreach (ISFSObject m in Of(session).Messages)
				list.AddSFSObject(m);
			ISFSObject reply = Result("ok");
			reply.PutSFSArray("messages", list);
			return reply;
		}

		// The pack each reward tier of a tournament earns, top tier first.
		static readonly string[] TierPacks = { "Gold", "Gold", "Silver", "Silver", "Bronze", "Bronze", "Drip", "Drip" };

		// The admin config the client applies: the player's messages as inbox messages, and the tournaments' reward packs.
		static ISFSObject AdminConfig(Player player)
		{
			ISFSArray inbox = new SFSArray();
			foreach (ISFSObject m in player.Messages)
			{
				ISFSObject i = new SFSObject();
				i.PutInt("serverId", m.GetInt("message_id"));
				i.PutUtfString("messageType", "Basic");
				i.PutUtfString("title", m.GetUtfString("title"));
				i.PutUtfString("message", m.GetUtfString("message"));
				i.PutInt("interstitialId", -1);
				inbox.AddSFSObject(i);
			}
			ISFSArray rewards = new SFSArray();
			for (int tier = 1; tier <= TierPacks.Length; tier++)
			{
				ISFSObject r = new SFSObject();
				r.PutInt("tier", tier);
				r.PutUtfString("packType", TierPacks[tier - 1]);
				r.PutInt("count", 1);
				rewards.AddSFSObject(r);
			}
			ISFSArray always = new SFSArray();
			always.AddSFSObject(new SFSObject());
			ISFSObject tournamentRewards = new SFSObject();
			tournamentRewards.PutSFSArray("dates", always);
			tournamentRewards.PutSFSArray("rewards", rewards);
			ISFSArray rewardLists = new SFSArray();
			rewardLists.AddSFSObject(tournamentRewards);
			ISFSObject reply = Result("ok");
			reply.PutSFSArray("inboxMessages", inbox);
			reply.PutSFSArray("tournamentRewards", rewardLists);
			return reply;
		}
	}
}
