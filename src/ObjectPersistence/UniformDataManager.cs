/*
 * Lazily created singleton that parses a uniforms XML document into lookup tables. It keeps team
 * uniforms keyed by team id, all-star uniforms keyed by year, a special-event list, and a flat
 * list of all uniforms de-duplicated by id. Init must run before any lookup, because the tables
 * stay null until then. Lookups then give a player's default uniform and the set they may choose
 * from.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class UniformDataManager
	{
		private static UniformDataManager instance;
		
		public static UniformDataManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new UniformDataManager();
				}
				return instance;
			}
		}

		/// <summary>
		/// Each call rebuilds every table from scratch. The TeamJerseys and ASGUniforms sections
		/// are required, and a missing one throws outside any try. SpecialEvent is optional.
		/// </summary>
		public void Init(string uniformXml)
		{
			XDocument document = XDocument.Parse(uniformXml);
			var root = document.Root;

			// organizing uniforms to be used for creation
			m_allUniforms = new List<UniformData>();

			m_allTeamUniforms = new Dictionary<int, List<UniformData>>();
			m_allASGUniforms = new Dictionary<int, List<UniformData>>();
			m_allSpecialEventUniforms = new List<UniformData>();

			var teamJerseys = root.Element("TeamJerseys");
			foreach (var team in teamJerseys.Elements("Team"))
			{
				// Each Team element has its own try, so a bad one is logged and skipped while the
				// rest still load. If one uniform throws mid-team, that team keeps only the empty
				// list added below, when its id was new.
				try
				{
					int theTeamId = int.Parse(team.Attribute("id").Value);
					if (!m_allTeamUniforms.ContainsKey(theTeamId))
					{
						m_allTeamUniforms.Add(theTeamId, new List<UniformData>());
					}
					// A repeated team id replaces the earlier list in this table. The earlier
					// uniforms still remain in the flat list.
					m_allTeamUniforms[theTeamId] = (from u in team.Elements("Uniform") select UniformData.ParseFromXml(u)).ToList();
					foreach (UniformData uniformData in m_allTeamUniforms[theTeamId])
					{
						// The first uniform seen with a given id wins. Uniforms lacking an id
						// attribute all share -1, so only the first of them enters the flat list.
						if (!UniformExists(uniformData.id))
						{
							m_allUniforms.Add(uniformData);
						}
					}
				}
				catch (System.Exception e)
				{
					UnityEngine.Debug.LogError("Unable to parse " + team.ToString());
					UnityEngine.Debug.Log(e.Message + e.StackTrace);
				}
			}

			var asgUniforms = root.Element("ASGUniforms");
			foreach (var year in asgUniforms.Elements("Year"))
			{
				try
				{
					int theYear = int.Parse(year.Attribute("year").Value);
					
					if (!m_allASGUniforms.ContainsKey(theYear))
					{
						m_allASGUniforms.Add(theYear, new List<UniformData>());
					}
					// Like team ids, a repeated year replaces the earlier list; a failure is
					// logged and the loop moves on.
					m_allASGUniforms[theYear] = (from u in year.Elements("Uniform") select UniformData.ParseFromXml(u)).ToList();

					foreach (UniformData uniformData in m_allASGUniforms[theYear])
					{
						if (!UniformExists(uniformData.id))
						{
							m_allUniforms.Add(uniformData);
						}
					}
				}
				catch
				{
					UnityEngine.Debug.LogError("Unable to parse " + year.ToString());
				}
			}

			var specialEvent = root.Element("SpecialEvent");
			if (specialEvent != null)
			{
				// Unlike the sections above, this parse has no try, so a bad special-event uniform
				// makes Init throw.
				m_allSpecialEventUniforms = (from u in specialEvent.Elements("Uniform") select UniformData.ParseFromXml(u)).ToList();
				foreach (UniformData uniformData in m_allSpecialEventUniforms)
				{
					if (!UniformExists(uniformData.id))
					{
						m_allUniforms.Add(uniformData);
					}
				}
			}
			
		}

		public UniformData GetASGUniformData(int year, Team.eLeague league)
		{
			UniformData uniformData = null;

			if (m_allASGUniforms.ContainsKey(year))
			{
				// Any league other than American is looked up as "NL".
				string leagueString = league == Team.eLeague.American ? "AL" : "NL";

				// Returns the first uniform with that name, or null when the year or the name is
				// absent.
				uniformData = m_allASGUniforms[year].FirstOrDefault(uniform => uniform.name == leagueString);
			}

			return uniformData;
		}

		public UniformData GetTeamUniformData(int teamId, string name)
		{
			UniformData uniformData = null;

			if (m_allTeamUniforms.ContainsKey(teamId))
			{
				uniformData = m_allTeamUniforms[teamId].FirstOrDefault(uniform => uniform.name == name);
			}

			return uniformData;
		}

		public UniformData GetDefaultUniformForPlayer(Player player)
		{
			if (player == null)
			{
				return null;
			}

			// Home-run-derby players who are not champions get their all-star uniform. Classic
			// players get ClassicHome and everyone else gets Home. Any of these can be null if the
			// lookup finds nothing.
			if (player.IsHRDPlayer && !player.Champion)
			{
				return GetASGUniformData(player.AllStarGame, player.Team.League);
			}

			if (player.IsClassic)
			{
				return GetTeamUniformData(player.Team.Id, UniformData.Uniform.ClassicHome.ToString());
			}

			return GetTeamUniformData(player.Team.Id, UniformData.Uniform.Home.ToString());
		}

		public List<UniformData> GetAllUniforms()
		{
			return m_allUniforms;
		}

		/// <summary>
		/// Linear scan of the flat list; returns the first uniform with the id, or null.
		/// </summary>
		public UniformData GetUniformById(int id)
		{
			foreach (UniformData uniformData in m_allUniforms)
			{
				if (uniformData.id == id)
				{
					return uniformData;
				}
			}
			return null;
		}

		private bool UniformExists(int id)
		{
			return GetUniformById(id) != null;
		}

		/// <summary>
		/// Builds the list in this order: the all-star uniform, the player's team uniforms, each
		/// alternate team's uniforms, then the special events. Duplicates are kept. The player's
		/// AlternateTeams must be non-null here.
		/// </summary>
		public List<UniformData> GetAvailableUniformsForPlayer(Player player)
		{
			var uniforms = new List<UniformData>();

			if (player.IsHRDPlayer)
			{
				// Adds null when no all-star uniform matches, so callers may see a null entry
				// first.
				uniforms.Add(GetASGUniformData(player.AllStarGame, player.Team.League));
			}
			
			if (m_allTeamUniforms.ContainsKey(player.Team.Id))
			{
				uniforms = uniforms.Concat<UniformData>(m_allTeamUniforms[player.Team.Id]).ToList<UniformData>();
			}

			foreach (int teamId in player.AlternateTeams)
			{
				if (m_allTeamUniforms.ContainsKey(teamId))
				{
					uniforms = uniforms.Concat<UniformData>(m_allTeamUniforms[teamId]).ToList<UniformData>();
				}
			}

			foreach (UniformData special in m_allSpecialEventUniforms)
			{
				uniforms.Add(special);
			}

			return uniforms;
		}
		
		private List<UniformData> m_allUniforms;
		private Dictionary<int, List<UniformData>> m_allTeamUniforms;
		private Dictionary<int, List<UniformData>> m_allASGUniforms;
		private List<UniformData> m_allSpecialEventUniforms;
	}
}
