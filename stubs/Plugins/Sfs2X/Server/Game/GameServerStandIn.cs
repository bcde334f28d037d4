// Stand-in for the game's own SmartFox server extension: answers the client's requests from what they carry and what
// earlier requests stored (players, nicknames, promo codes, user trackers, purchases, messages, games, tournaments).
// What it keeps lasts between launches in GameServer.json in the data folder. Sign-in services (Facebook, CYVERA account) refuse.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X.Entities.Data;

namespace Sfs2X.Server.Game
{
	public partial class GameServerStandIn
	{
		public class Player
		{
			public int Id;
			public string Login;
			public string Nickname = string.Empty;
			public int Rating = 1500;
			public bool IsBot;
			public SFSObject Tracker = new SFSObject();
			public List<ISFSObject> Purchases = new List<ISFSObject>();
			public List<ISFSObject> Messages = new List<ISFSObject>();
			public Dictionary<string, Record> Records = new Dictionary<string, Record>();
		}

		public class Record
		{
			public int Wins, Losses, BestHrTotal;
			public float BestHrDistance;
		}

		// What the server keeps: its players, the promo codes each campaign issued and those redeemed, the tournaments, the last game's number.
		public class State
		{
			public List<Player> Players = new List<Player>();
			public Dictionary<string, List<string>> PromoCodes = new Dictionary<string, List<string>> { { "HRD1", new List<string> { "HRD12X7Q", "HRD19K2M", "HRD14TPW", "HRD17HXC", "HRD13MZR" } } };
			public HashSet<string> RedeemedCodes = new HashSet<string>();
			public List<Tournament> Tournaments = new List<Tournament>();
			public int LastMessageId, LastGameId;
		}

		// SFS objects are kept as their JSON.
		class SfsJson : JsonConverter
		{
			public override bool CanConvert(Type type) { return typeof(ISFSObject).IsAssignableFrom(type); }
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { writer.WriteRawValue(((ISFSObject)value).ToJson()); }
			public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer) { return SFSObject.NewFromJsonData(JToken.Load(reader).ToString()); }
		}

		static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace,
			DateParseHandling = DateParseHandling.None, Formatting = Formatting.Indented, Converters = { new SfsJson() } };

		readonly SfsServerStandIn server;
		State state;
		string loadedFrom;

		static string FilePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "GameServer.json"); } }

		// The data folder's server file, read when first needed (and again when the data folder changes).
		State Data
		{
			get
			{
				string path = FilePath;
				if (state == null || loadedFrom != path)
				{
					loadedFrom = path;
					state = File.Exists(path) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(path), JsonSettings) : new State();
				}
				return state;
			}
		}

		void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, JsonSettings)); }

		List<Player> players { get { return Data.Players; } }

		public IList<Player> Players { get { return players.AsReadOnly(); } }

		[ModuleInitializer]
		internal static void InstallOnDefaultServer() { Install(SfsServerStandIn.Instance); }

		// Registers the game's handlers on that server; each server reads the data folder's server file.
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

		// The device's login name keeps its player; a nickname the device kept comes back with it when free.
		ISFSObject Login(SfsServerStandIn.Session session, ISFSObject parameters)
		{
			Player player = players.FirstOrDefault(o => o.Login == session.User.Name);
			if (player == null)
			{
				player = NewPlayer(false);
				player.Login = session.User.Name;
			}
			string nickname = parameters.GetUtfString("cyvera_nickname");
			if (player.Nickname.Length == 0 && !string.IsNullOrEmpty(nickname) && !players.Any(o => string.Equals(o.Nickname, nickname, StringComparison.OrdinalIgnoreCase)))
				player.Nickname = nickname;
			session.Properties["player"] = player;
			Save();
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
			Save();
			ISFSObject reply = Result("ok");
			reply.PutUtfString("cyvera_nickname", nickname);
			return reply;
		}

		// Only the codes a campaign issued are good: a unique code once, a social code once per player.
		ISFSObject RedeemPromoCode(SfsServerStandIn.Session session, ISFSObject p)
		{
			string campaign = (p.GetUtfString("campaign_id") ?? string.Empty).ToUpperInvariant();
			string code = (p.GetUtfString("code") ?? string.Empty).ToUpperInvariant();
			bool social = p.GetBool("social");
			List<string> issued;
			if (!Data.PromoCodes.TryGetValue(campaign, out issued) || !issued.Contains(code))
				return Result("invalid");
			string key = social ? Of(session).Id + ":" + code : code;
			if (!Data.RedeemedCodes.Add(key))
				return Result("used");
			Save();
			ISFSObject reply = Result("ok");
			reply.PutUtfString("code", code);
			return reply;
		}

		ISFSObject UpdateUserTracker(SfsServerStandIn.Session session, ISFSObject p)
		{
			Player player = Of(session);
			foreach (string key in p.GetKeys())
				player.Tracker.Put(key, p.Get(key));
			Save();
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
			Save();
			return Result("ok");
		}

		// A message to a player: kept for the news feed and the inbox, and pushed at once if he is connected.
		void PostMessage(Player to, int gameId, string type, string title, string text)
		{
			ISFSObject m = new SFSObject();
			m.PutInt("message_id", ++Data.LastMessageId);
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
