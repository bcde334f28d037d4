// Stand-in for the game's own SmartFox server extension: weekly head to head tournaments (Monday to Monday, UTC) and the
// multiplayer leaderboards, both made of the games the server kept. A tournament is finished once its end date has passed.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Sfs2X.Entities.Data;

namespace Sfs2X.Server.Game
{
	public partial class GameServerStandIn
	{
		public class Tournament
		{
			public int Id;
			public DateTime Start, End;
			public List<Entry> Entries = new List<Entry>();
		}

		public class Entry
		{
			public int PlayerId;
			public int TotalDistance, TotalHomeRuns, TotalGames, PlayerUsed, Status = 1;
		}

		static readonly int[] TierPercent = { 5, 10, 20, 30, 40, 60, 80, 100 };

		void InstallTournaments()
		{
			server.AddRequestHandler("get_tournament", (s, p) => TournamentReply(Of(s)));
			server.AddRequestHandler("get_tournament_players", TournamentPlayers);
			server.AddRequestHandler("update_tournament_player_status", UpdateTournamentStatus);
			server.AddRequestHandler("get_leaderboard", Leaderboard);
		}

		// The running tournament; when there is none, one for this week.
		Tournament CurrentTournament()
		{
			DateTime now = DateTime.UtcNow;
			Tournament current = Data.Tournaments.FirstOrDefault(t => t.Start <= now && now < t.End);
			if (current == null)
			{
				DateTime monday = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
				Data.Tournaments.Add(current = new Tournament { Id = Data.Tournaments.Count + 1, Start = monday, End = monday.AddDays(7) });
				Save();
			}
			return current;
		}

		List<Entry> Standings(int id)
		{
			Tournament tournament = Data.Tournaments.FirstOrDefault(t => t.Id == id);
			return tournament == null ? new List<Entry>() : tournament.Entries.OrderByDescending(e => e.TotalHomeRuns).ThenByDescending(e => e.TotalDistance).ThenBy(e => e.PlayerId).ToList();
		}

		void RecordGame(string mode, Player player, bool won, int hrTotal, int distanceTotal, int maxDistance, string[] equipment)
		{
			List<Entry> entries = CurrentTournament().Entries;
			Entry entry = entries.FirstOrDefault(e => e.PlayerId == player.Id);
			if (entry == null)
				entries.Add(entry = new Entry { PlayerId = player.Id });
			entry.TotalGames++;
			entry.TotalHomeRuns += hrTotal;
			entry.TotalDistance += distanceTotal;
			JObject used = equipment.Select(JObject.Parse).FirstOrDefault(e => (int)e["equipmentType"] == 0);
			entry.PlayerUsed = used == null ? -1 : (int)used["id"];

			Record record;
			if (!player.Records.TryGetValue(mode, out record))
				player.Records[mode] = record = new Record();
			if (won) record.Wins++; else record.Losses++;
			record.BestHrTotal = Math.Max(record.BestHrTotal, hrTotal);
			record.BestHrDistance = Math.Max(record.BestHrDistance, maxDistance);
		}

		// The oldest finished tournament the player has not collected, else this week's.
		ISFSObject TournamentReply(Player player)
		{
			DateTime now = DateTime.UtcNow;
			Tournament tournament = Data.Tournaments.Where(o => o.End <= now && o.Entries.Any(e => e.PlayerId == player.Id && e.Status == 1)).OrderBy(o => o.End).FirstOrDefault() ?? CurrentTournament();
			List<Entry> standings = Standings(tournament.Id);
			ISFSObject t = new SFSObject();
			t.PutInt("tournament_id", tournament.Id);
			t.PutInt("status", tournament.End <= now ? 1 : 0);
			t.PutUtfString("date_start", tournament.Start.ToString("o"));
			t.PutUtfString("date_end", tournament.End.ToString("o"));
			t.PutInt("user_rank", standings.FindIndex(e => e.PlayerId == player.Id) + 1);
			t.PutInt("total_players", standings.Count);
			ISFSObject reply = Result("ok");
			reply.PutSFSObject("tournament", t);
			return reply;
		}

		// The players ranked in a reward tier (tier -1: all), at most limit of them when limit > 0.
		ISFSObject TournamentPlayers(SfsServerStandIn.Session session, ISFSObject p)
		{
			int id = p.GetInt("tournament_id"), limit = p.GetInt("limit"), tier = p.GetInt("tier");
			List<Entry> standings = Standings(id);
			int n = standings.Count;
			int first = tier <= 0 ? 1 : n * TierPercent[Math.Min(tier, 7) - 1] / 100 + 1;
			int last = tier < 0 ? n : n * TierPercent[Math.Min(tier, 7)] / 100;
			ISFSArray list = new SFSArray();
			for (int place = first; place <= last && (limit <= 0 || list.Size() < limit); place++)
			{
				Entry e = standings[place - 1];
				Player player = players.First(x => x.Id == e.PlayerId);
				ISFSObject o = new SFSObject();
				o.PutInt("tournament_id", id);
				o.PutInt("player_id", e.PlayerId);
				o.PutInt("status", e.Status);
				o.PutInt("total_distance", e.TotalDistance);
				o.PutInt("total_homeruns", e.TotalHomeRuns);
				o.PutInt("total_games", e.TotalGames);
				o.PutInt("cyvera_player_used", e.PlayerUsed);
				o.PutInt("current_place", place);
				o.PutUtfString("cyvera_nickname", player.Nickname);
				o.PutInt("multiplayer_rating", player.Rating);
				list.AddSFSObject(o);
			}
			ISFSObject reply = Result("ok");
			reply.PutSFSArray("players", list);
			return reply;
		}

		// A finished tournament's reward is collected once.
		ISFSObject UpdateTournamentStatus(SfsServerStandIn.Session session, ISFSObject p)
		{
			Player player = Of(session);
			Tournament tournament = Data.Tournaments.FirstOrDefault(t => t.Id == p.GetInt("tournament_id"));
			Entry entry = tournament == null ? null : tournament.Entries.FirstOrDefault(e => e.PlayerId == player.Id);
			if (entry == null || entry.Status != 1 || tournament.End > DateTime.UtcNow)
				return Result("failed");
			entry.Status = p.GetInt("status");
			Save();
			return TournamentReply(player);
		}

		ISFSObject Leaderboard(SfsServerStandIn.Session session, ISFSObject p)
		{
			string mode = p.GetUtfString("mode") == "Arcade" ? "Arcade" : "Authentic";
			ISFSArray list = new SFSArray();
			int rank = 0;
			foreach (Player player in players.Where(o => o.Records.ContainsKey(mode)).OrderByDescending(o => o.Records[mode].Wins).ThenByDescending(o => o.Records[mode].BestHrTotal).ThenBy(o => o.Id))
			{
				Record r = player.Records[mode];
				ISFSObject o = new SFSObject();
				o.PutInt("rank", ++rank);
				o.PutInt("player_id", player.Id);
				o.PutUtfString("cyvera_nickname", player.Nickname);
				o.PutInt("wins", r.Wins);
				o.PutInt("best_hr_total", r.BestHrTotal);
				o.PutFloat("best_hr_distance", r.BestHrDistance);
				list.AddSFSObject(o);
			}
			ISFSObject reply = Result("ok");
			reply.PutSFSArray("records", list);
			return reply;
		}
	}
}
