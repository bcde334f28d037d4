// Stand-in for the game's own SmartFox server extension: the head to head queue. It pairs the player with a second
// player of its own, who gets ready at once and swings through the timed round; the game ends when both are done.
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;

namespace Sfs2X.Server.Game
{
	public partial class GameServerStandIn
	{
		public const int ROUND_SECONDS = 90;
		const float PAIRING_SECONDS = 2f, COUNTDOWN_SECONDS = 3f, SWING_SECONDS = 6f, EXPIRY_SECONDS = 30f;

		public class Side
		{
			public Player Player;
			public SfsServerStandIn.Session Session;
			public string[] Equipment;
			public bool Ready, Complete, Forfeit, Winner;
			public int HrTotal, DistanceTotal, MaxDistance, PostMatchRating;
		}

		public class HeadToHeadGame
		{
			public int Id, StadiumId;
			public string Mode;
			public Side[] Sides;
			public bool Started, Completed, Aborted;
			public float StartTime;
			public DateTime StartedAt;
			public int WinnerId = -1;
		}

		readonly List<SfsServerStandIn.Session> queue = new List<SfsServerStandIn.Session>();
		readonly Dictionary<SfsServerStandIn.Session, ISFSObject> queued = new Dictionary<SfsServerStandIn.Session, ISFSObject>();
		readonly List<HeadToHeadGame> games = new List<HeadToHeadGame>();

		public IList<HeadToHeadGame> Games { get { return games.AsReadOnly(); } }

		void InstallHeadToHead()
		{
			server.AddRequestHandler("join_game_queue", JoinQueue);
			server.AddRequestHandler("exit_game_queue", (s, p) => { queue.Remove(s); return null; });
			server.AddRequestHandler("player_ready", PlayerReady);
			server.AddRequestHandler("send_score", (s, p) => Score(s, p, false));
			server.AddRequestHandler("match_complete", (s, p) => Score(s, p, true));
			server.AddRequestHandler("abort_game", Abort);
			server.AddRequestHandler("game_relink", (s, p) => { HeadToHeadGame g = GameOf(s, p); return g == null ? null : GameData(g); });
		}

		ISFSObject JoinQueue(SfsServerStandIn.Session session, ISFSObject p)
		{
			if (games.Any(g => !g.Completed && g.Sides[0].Session == session))
				return Result("in_game");
			if (!queue.Contains(session))
				queue.Add(session);
			queued[session] = p;
			server.Schedule(PAIRING_SECONDS, () => Pair(session));
			ISFSObject reply = Result("ok");
			reply.PutInt("game_id", 0);
			return reply;
		}

		// Nobody else waits in this run: the stand-in's own player takes the other side, with the same kit.
		void Pair(SfsServerStandIn.Session session)
		{
			if (!queue.Remove(session) || !session.IsConnected)
				return;
			ISFSObject request = queued[session];
			Player human = Of(session);
			Player bot = players.FirstOrDefault(o => o.IsBot && !games.Any(g => !g.Completed && g.Sides[1].Player == o)) ?? NewPlayer(true);
			if (bot.Nickname.Length == 0)
			{
				bot.Nickname = "Slugger" + bot.Id;
				bot.Rating = human.Rating;
			}
			string[] equipment = request.GetUtfStringArray("equipment") ?? new string[0];
			HeadToHeadGame game = new HeadToHeadGame
			{
				Id = ++Data.LastGameId,
				StadiumId = request.GetInt("stadium_id"),
				Mode = request.GetUtfString("game_mode") == "Arcade" ? "Arcade" : "Authentic",
				Sides = new[] { new Side { Player = human, Session = session, Equipment = equipment }, new Side { Player = bot, Equipment = equipment, Ready = true } }
			};
			games.Add(game);
			session.Send("enter_game", GameData(game));
		}

		ISFSObject PlayerReady(SfsServerStandIn.Session session, ISFSObject p)
		{
			HeadToHeadGame game = GameOf(session, p);
			if (game == null || game.Started)
				return null;
			game.Sides[0].Ready = true;
			session.Send("game_ready", GameData(game));
			server.Schedule(COUNTDOWN_SECONDS, () => Start(game));
			return null;
		}

		void Start(HeadToHeadGame game)
		{
			if (game.Completed)
				return;
			game.Started = true;
			game.StartTime = UnityEngine.Time.time;
			game.StartedAt = DateTime.UtcNow;
			Send(game, "game_start");
			Random swings = new Random(game.Id);
			for (float t = SWING_SECONDS; t < ROUND_SECONDS; t += SWING_SECONDS)
			{
				bool homeRun = swings.NextDouble() < 0.45;
				int distance = 360 + swings.Next(120);
				server.Schedule(t, () => BotSwing(game, homeRun, distance));
			}
			server.Schedule(ROUND_SECONDS, () => { game.Sides[1].Complete = true; TryFinish(game); });
			server.Schedule(ROUND_SECONDS + EXPIRY_SECONDS, () => { if (!game.Completed) { Finish(game); Send(game, "game_expired"); } });
		}

		void BotSwing(HeadToHeadGame game, bool homeRun, int distance)
		{
			if (game.Completed || !homeRun)
				return;
			Side bot = game.Sides[1];
			bot.HrTotal++;
			bot.DistanceTotal += distance;
			bot.MaxDistance = Math.Max(bot.MaxDistance, distance);
			Send(game, "game_data_update");
		}

		ISFSObject Score(SfsServerStandIn.Session session, ISFSObject p, bool complete)
		{
			HeadToHeadGame game = GameOf(session, p);
			if (game == null || game.Completed)
				return Result("failed");
			Side side = game.Sides[0];
			side.HrTotal = p.GetInt("hr_total");
			side.DistanceTotal = p.GetInt("distance_total");
			side.MaxDistance = p.GetInt("max_distance");
			side.Complete |= complete;
			server.Schedule(0f, () => TryFinish(game));
			return Result("ok");
		}

		ISFSObject Abort(SfsServerStandIn.Session session, ISFSObject p)
		{
			queue.Remove(session);
			HeadToHeadGame game = GameOf(session, p);
			if (game == null)
				return null;
			if (!game.Completed)
			{
				game.Aborted = true;
				game.Sides[0].Forfeit = true;
				Finish(game);
			}
			return GameData(game);
		}

		void TryFinish(HeadToHeadGame game)
		{
			if (!game.Completed && game.Sides.All(s => s.Complete))
			{
				Finish(game);
				Send(game, "game_end");
			}
		}

		// Decides the winner (forfeit, home runs, total distance, longest), then rates both and records the game.
		void Finish(HeadToHeadGame game)
		{
			game.Completed = true;
			Side a = game.Sides[0], b = game.Sides[1];
			int order = a.Forfeit != b.Forfeit ? (a.Forfeit ? -1 : 1)
				: a.HrTotal != b.HrTotal ? a.HrTotal.CompareTo(b.HrTotal)
				: a.DistanceTotal != b.DistanceTotal ? a.DistanceTotal.CompareTo(b.DistanceTotal)
				: a.MaxDistance.CompareTo(b.MaxDistance);
			Side winner = order >= 0 ? a : b, loser = winner == a ? b : a;
			winner.Winner = true;
			game.WinnerId = winner.Player.Id;
			double expected = 1.0 / (1.0 + Math.Pow(10, (loser.Player.Rating - winner.Player.Rating) / 400.0));
			int change = (int)Math.Round(32 * (1 - expected));
			winner.Player.Rating += change;
			loser.Player.Rating -= change;
			foreach (Side side in game.Sides)
			{
				side.PostMatchRating = side.Player.Rating;
				RecordGame(game.Mode, side.Player, side == winner, side.HrTotal, side.DistanceTotal, side.MaxDistance, side.Equipment);
			}
			PostMessage(a.Player, game.Id, "MPGameComplete", "HEAD TO HEAD",
				string.Format(a == winner ? "You beat {0}: {1} home runs to {2}." : "{0} beat you: {2} home runs to {1}.", b.Player.Nickname, a.HrTotal, b.HrTotal));
			Save();
		}

		HeadToHeadGame GameOf(SfsServerStandIn.Session session, ISFSObject p)
		{
			int id = p.GetInt("game_id");
			return games.FirstOrDefault(g => g.Sides[0].Player == Of(session) && (id == 0 || g.Id == id) && (id != 0 || !g.Completed));
		}

		void Send(HeadToHeadGame game, string cmd)
		{
			SfsServerStandIn.Session session = game.Sides[0].Session;
			if (session.IsConnected)
				session.Send(cmd, GameData(game));
		}

		ISFSObject GameData(HeadToHeadGame game)
		{
			ISFSObject data = new SFSObject();
			data.PutInt("game_id", game.Id);
			data.PutInt("round_duration_seconds", ROUND_SECONDS);
			data.PutInt("stadium_id", game.StadiumId);
			data.PutBool("is_started", game.Started);
			data.PutBool("is_completed", game.Completed);
			data.PutBool("aborted", game.Aborted);
			data.PutInt("winner_id", game.WinnerId);
			if (game.Started)
				data.PutUtfString("start_time", game.StartedAt.ToString("o"));
			int remaining = game.Started ? (int)((ROUND_SECONDS - (UnityEngine.Time.time - game.StartTime)) * 1000) : ROUND_SECONDS * 1000;
			data.PutInt("time_remaining", Math.Max(0, remaining));
			for (int i = 0; i < 2; i++)
			{
				Side side = game.Sides[i];
				ISFSObject o = new SFSObject();
				o.PutInt("player_id", side.Player.Id);
				o.PutUtfString("nickname", side.Player.Nickname);
				o.PutInt("rating", side.Player.Rating);
				o.PutInt("post_match_rating", side.PostMatchRating);
				o.PutBool("is_ready", side.Ready);
				o.PutBool("forfeit", side.Forfeit);
				o.PutBool("winner", side.Winner);
				o.PutInt("hr_total", side.HrTotal);
				o.PutInt("distance_total", side.DistanceTotal);
				o.PutInt("max_distance", side.MaxDistance);
				o.PutUtfStringArray("equipment", side.Equipment);
				data.PutSFSObject("player_" + (i + 1), o);
			}
			ISFSObject reply = new SFSObject();
			reply.PutSFSObject("game_data", data);
			return reply;
		}
	}
}
