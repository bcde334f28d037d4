/*
 * Describes one uniform and sorts it by which of teamId and year is set. A positive teamId makes a
 * team uniform, a positive year an all-star-game uniform, and both negative a special-event
 * uniform. ParseFromXml fills these from attributes. The sorting then decides the display names,
 * the default rarity and which players may wear the uniform. ToXml and ToJsonObject write out only
 * subsets of the fields.
 */
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System;
using UnityEngine;
using System.Linq;

namespace ObjectPersistence
{
	public class UniformData
	{
		/// <summary>
		/// These names double as uniform name strings; the manager looks up team uniforms by
		/// Home.ToString() and ClassicHome.ToString().
		/// </summary>
		public enum Uniform
		{
			ASG,
			Home,
			Away,
			ClassicHome,
			ClassicAway,
			Alternate,
			AlternateAway,
			Alternate02,
			Alternate03,
		};

		public enum UniformStyle
		{
			ButtonUp,
			PullOver
		}
		
		public enum PantStyle
		{
			Full,
			Half
		}

		public int id = -1;

		public string name;
		public int year = -1;
		public int teamId = -1;
		public ShardData.RarityType rarity = ShardData.RarityType.Unknown;

		public bool hideName;
		public bool showFrontNumber = false;

		public UniformStyle style;

		public string fontFile;
		public string fontTexture;

		public Color primaryColor;
		public Color secondaryColor;

		public UniformData()
		{
		}

		/// <summary>
		/// A teamId of zero is not a team uniform. With year -1 such a uniform matches none of the
		/// three categories.
		/// </summary>
		public bool IsTeamUniform
		{
			get {
				return teamId > 0;
			}
		}

		public bool IsASGUniform
		{
			get {
				return year > 0;
			}
		}

		public bool IsSpecialEvent
		{
			get {
				return (year < 0 && teamId < 0);
			}
		}

		public static UniformData ParseFromXml(XElement uniformElem)
		{
			UniformData data = new UniformData();

			if (uniformElem.Attribute("id") != null)
			{
				data.id = int.Parse(uniformElem.Attribute("id").Value);
			}
			else
			{
				data.id = -1;
			}

			// The name attribute is required; a missing one throws here.
			data.name = uniformElem.Attribute("name").Value;

			if (uniformElem.Attribute("year") != null)
			{
				data.year = int.Parse(uniformElem.Attribute("year").Value);
			}

			if (uniformElem.Attribute("teamId") != null)
			{
				data.teamId = int.Parse(uniformElem.Attribute("teamId").Value);
			}

			if (uniformElem.Attribute("rarity") != null)
			{
				data.rarity = ShardData.ParseRarity(uniformElem.Attribute("rarity").Value);
			}
			else
			{
				// This depends on year having been parsed above. Without a rarity attribute,
				// all-star uniforms default to Super_Legendary and all others to Common.
				data.rarity = data.IsASGUniform ? ShardData.RarityType.Super_Legendary : ShardData.RarityType.Common;
			}

			return data;
		}

		public string SpacedName
		{
			get {
				if (IsTeamUniform)
				{
					// Splits camel case with the regex and drops unmatched characters.
					// "ClassicHome" becomes "Classic Home", and "Alternate02" becomes "Alternate
					// 02" because the leading 0 starts a new word.
					string[] words = (from Match m in Regex.Matches(name, "([A-Z0][a-z1-9]+)") select m.Value).ToArray();
					return string.Join(" ", words);
				}
				else if (IsASGUniform)
				{
					// Puts the year before the name, separated by a space.
					return string.Format("{0} {1}", year, name);
				}

				return name;
			}
		}

		public string ShortName
		{
			get
			{
				// For example, "Alternate 02" becomes "Alt 02".
				return SpacedName.Replace("Alternate", "Alt");
			}
		}

		public XElement ToXml()
		{
			XElement elem = new XElement("Uniform");
			// Writes only year, teamId, name, id and rarity. Style, fonts, colors and the flags
			// are not written.
			elem.SetAttributeValue("year", year);
			elem.SetAttributeValue("teamId", teamId);
			elem.SetAttributeValue("name", name);
			elem.SetAttributeValue("id", id);
			elem.SetAttributeValue ("rarity", rarity.ToString ());

			return elem;
		}

		/// <summary>
		/// All-star uniforms are named "AL" or "NL" to match their league; any other league never
		/// matches.
		/// </summary>
		private bool MatchesLeague(Team.eLeague league)
		{
			if (league == Team.eLeague.American)
			{
				return (name == "AL");
			}
			else if (league == Team.eLeague.National)
			{
				return (name == "NL");
			}

			return false;

		}

		/// <summary>
		/// Special-event uniforms suit every player. A team uniform suits a player whose team or
		/// any alternate team has that id. If a team uniform does not match, the code falls through
		/// to the all-star check, which needs year to equal the player's AllStarGame and the league
		/// to match.
		/// </summary>
		public bool PlayerSupportsUniform(Player player)
		{
			if (IsSpecialEvent)
			{
				return true;
			}

			if (IsTeamUniform)
			{
				if (player.Team.Id == teamId)
				{
					return true;
				}
				else
				{
					if (player.AlternateTeams != null)
					{
						foreach (int altTeamId in player.AlternateTeams)
						{
							if (altTeamId == teamId)
							{
								return true;
							}
						}
					}

				}
			}
			if (IsASGUniform)
			{
				return player.AllStarGame == year && MatchesLeague(player.Team.League);
			}

			return false;
		}

		public ShardData.RarityType GetRarity()
		{
			return this.rarity;
		}

		public bool Matches(UniformData otherUniform)
		{
			// Ignores id and rarity, so two uniforms with different ids but the same team, year
			// and name count as matching.
			return (otherUniform != null) && teamId == otherUniform.teamId && year == otherUniform.year && name == otherUniform.name;
		}

		public override string ToString()
		{
			return string.Format("[Uniform team: {0}, year: {1}, name {2}, id: {3}]", teamId, year, name, id);
		}

		/// <summary>
		/// Carries only id, name, teamId and year. A uniform rebuilt from this object gets rarity
		/// Unknown and default values for everything else.
		/// </summary>
		public UniformDataJson ToJsonObject()
		{
			return new UniformDataJson() { 
				id = id, 
				name = name, 
				teamId = teamId, 
				year = year
			};
		}
	}
}
