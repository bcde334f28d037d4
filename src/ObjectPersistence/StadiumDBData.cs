/*
 * Turns one stadium's XML element into a record of its id, name, team, rewards, lighting and fog,
 * with a default for each missing optional attribute. It also keeps the stadium's sale periods and
 * a per-type texture cache. Values are set once in the constructor. Afterwards only the sale list
 * changes, through AddSale, and the texture cache, through GetTexture and UnloadTextures. Every
 * LTO member reads the first sale in the list that reports itself active, so the list order
 * decides which sale counts when several overlap.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectPersistence
{
	public class StadiumDBData
	{
		public enum eTextureType
		{
			Preview,
			ArcadeBanner,
			DerbyBG,
			Full
		}

		/// <summary>
		/// Sale periods in parsed order, followed by any added through AddSale; ActiveLTO scans
		/// them from the front.
		/// </summary>
		private readonly List<SaleData> m_ltoPeriods;
		/// <summary>
		/// One texture per type, filled lazily by GetTexture and emptied by UnloadTextures.
		/// </summary>
		private readonly Dictionary<eTextureType, Texture2D> m_textures = new Dictionary<eTextureType, Texture2D>();

		public StadiumDBData(XElement element)
		{
			// id and name have no default: if either attribute is missing, construction throws
			// here, unlike the attributes below.
			Id = int.Parse(element.Attribute("id").Value);
			Name = element.Attribute("name").Value;
			TeamId = Attribute(element, "teamId", -1);
			// Without an order attribute the stadium sorts by its own id, so stadium 12 gets order
			// 12.
			Order = Attribute(element, "order", Id);
			CoinReward = Attribute(element, "coinReward", 0);
			MLBuckReward = Attribute(element, "mlbuckReward", 0);
			Nighttime = Attribute(element, "nighttime", 0) == 1;
			AllStarYear = Attribute(element, "asgYear", User.CURRENT_DERBY_YEAR);
			Desc = element.Element("Desc") == null ? string.Empty : element.Element("Desc").Value;
			// An absent Lighting or Fog element becomes an empty one, so every attribute lookup on
			// it returns null and takes its default.
			XElement lighting = element.Element("Lighting") ?? new XElement("Lighting");
			AmbientLightColor = ParseColor(lighting.Attribute("ambient"), Color.white);
			BackdropColor = ParseColor(lighting.Attribute("backdrop"), Color.white);
			ShadowStrength = lighting.Attribute("shadowStrength") == null ? 1f : float.Parse(lighting.Attribute("shadowStrength").Value, CultureInfo.InvariantCulture);
			// rotation holds invariant-culture numbers separated by commas, such as "40,-20,0". It
			// needs at least three values, and any after the third are ignored. Without the
			// attribute the light uses (50, -30, 0).
			float[] rotation = lighting.Attribute("rotation") == null ? new float[] { 50f, -30f, 0f } : lighting.Attribute("rotation").Value.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
			DirectionalLightRotation = new Vector3(rotation[0], rotation[1], rotation[2]);
			XElement fog = element.Element("Fog") ?? new XElement("Fog");
			FogColor = ParseColor(fog.Attribute("color"), Color.gray);
			// mode must spell a FogMode member name exactly, with matching case; without it fog is
			// Linear.
			FogMode = fog.Attribute("mode") == null ? FogMode.Linear : (FogMode)Enum.Parse(typeof(FogMode), fog.Attribute("mode").Value);
			FogDensity = fog.Attribute("density") == null ? 0f : float.Parse(fog.Attribute("density").Value, CultureInfo.InvariantCulture);
			m_ltoPeriods = SaleData.ParseSaleList(element.Element("Sales"));
		}

		private static int Attribute(XElement element, string name, int defaultValue)
		{
			return element.Attribute(name) == null ? defaultValue : int.Parse(element.Attribute(name).Value);
		}

		private static Color ParseColor(XAttribute attribute, Color defaultColor)
		{
			if (attribute == null)
			{
				return defaultColor;
			}
			// A leading '#' is optional. Only the low 24 bits become red, green and blue:
			// "#FF8000" gives (1, 0.502, 0). Alpha is always 1, so the first byte of an
			// eight-digit value is dropped.
			int rgb = int.Parse(attribute.Value.TrimStart('#'), NumberStyles.HexNumber);
			return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
		}

		public int Id { get; private set; }
		public string Name { get; private set; }
		public string Desc { get; private set; }
		public int TeamId { get; private set; }
		public int Order { get; private set; }
		public int CoinReward { get; private set; }
		public int MLBuckReward { get; private set; }
		public bool Nighttime { get; private set; }
		public int AllStarYear { get; private set; }
		public Color AmbientLightColor { get; private set; }
		public Color BackdropColor { get; private set; }
		public Color FogColor { get; private set; }
		public FogMode FogMode { get; private set; }
		public float FogDensity { get; private set; }
		public float ShadowStrength { get; private set; }
		public Vector3 DirectionalLightRotation { get; private set; }

		public Team Team
		{
			// A negative TeamId, including the default -1, means the stadium belongs to no team;
			// it returns null without asking the player database.
			get { return TeamId < 0 ? null : DatabaseManager.PlayerDb.GetTeam(TeamId); }
		}

		private SaleData ActiveLTO
		{
			// When periods overlap, the earliest in list order wins.
			get { return m_ltoPeriods.FirstOrDefault(lto => lto.IsActive); }
		}

		public bool LTOActive
		{
			get { return ActiveLTO != null; }
		}

		public TimeSpan LTOTimeRemaining
		{
			// Zero when no sale is active, so callers need no null check.
			get { return LTOActive ? ActiveLTO.TimeRemaining : TimeSpan.Zero; }
		}

		public int GetLTOMinutesRemaining()
		{
			// Rounds up, so 90 seconds left reports 2 minutes and 1 second reports 1; with no
			// active sale the result is 0.
			return (int)Math.Ceiling(LTOTimeRemaining.TotalMinutes);
		}

		public void AddSale(SaleData sale)
		{
			m_ltoPeriods.Add(sale);
		}

		public string GetTextureName(eTextureType type)
		{
			// Id 7 with Full gives "stadium_0007_full"; ids above 9999 print all their digits.
			return string.Format("stadium_{0}_{1}", Id.ToString("0000"), type.ToString().ToLower());
		}

		public Texture2D GetTexture(eTextureType type)
		{
			Texture2D texture;
			// Fetches again when this type was never loaded or when the cached texture compares
			// equal to null, as a destroyed Unity object does.
			if (!m_textures.TryGetValue(type, out texture) || texture == null)
			{
				texture = ContentManagementSystem.CMS_Stadium.GetTexture(GetTextureName(type));
				m_textures[type] = texture;
			}
			return texture;
		}

		public void UnloadTextures()
		{
			// Drops only the cached references, so the next GetTexture call for each type asks the
			// content system again.
			m_textures.Clear();
		}

		public void Print()
		{
			Debug.Log(string.Format("[Stadium {0}] {1}, team {2}, order {3}, rewards {4} coins / {5} bucks, LTO {6}", Id, Name, TeamId, Order, CoinReward, MLBuckReward, LTOActive));
		}
	}
}
