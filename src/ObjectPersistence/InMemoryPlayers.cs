/*
 * Models players loaded from XML. A Player is filled from a player element by UpdatePlayer, which
 * reads the required fields, applies defaults for optional ones, and builds its stats, sales,
 * limited-time periods, conversion data and alternate-team uniform numbers. PlayerStat holds one
 * typed stat and converts lists of stats to and from a Stats element, while AlternateTeam reads
 * one alternate-team element. Properties such as Cost, YearString and Tier, and the date and
 * height string methods, compute their display values from the loaded fields each time they are
 * read. Sales and LTO periods can be appended after loading, but every UpdatePlayer call replaces
 * both lists.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectPersistence
{
    public static class StatTypeExtensions
    {
        /// <summary>
        /// Maps each stat type to its label; any value outside the three named members returns
        /// "Unsupported".
        /// </summary>
        public static string DisplayString(this PlayerStat.eType type)
        {
            switch (type)
            {
                case PlayerStat.eType.HR:
                    return "HOME RUNS";
                case PlayerStat.eType.RBI:
                    return "RBI";
                case PlayerStat.eType.AVG:
                    return "AVG";
                default:
                    return "Unsupported";
            }
        }
    }
    public class PlayerStat
    {
        public enum eType
        {
            HR,
            RBI,
            AVG
        }

        public readonly eType Type;
        public readonly string Value;

        public PlayerStat(eType type, string value)
        {
            Type = type;
            Value = value;
        }

        /// <summary>
        /// Enum.Parse here is case-sensitive and throws on a name that isn't a member, so "HR"
        /// parses but "hr" throws.
        /// </summary>
        public PlayerStat(string type, string value)
        {
            Type = (eType)Enum.Parse(typeof(eType), type);
            Value = value;
        }

        /// <summary>
        /// Writes one Stat child per entry, in list order, storing the type as its enum name so
        /// Deserialize can parse it back; e.g. HR with value "40" becomes a Stat element with
        /// type="HR" and value="40".
        /// </summary>
        public static XElement Serialize(List<PlayerStat> stats)
        {
            XElement root = new XElement("Stats");

            foreach (PlayerStat stat in stats)
            {
                root.Add(new XElement("Stat",
                    new XAttribute("type", stat.Type.ToString()),
                    new XAttribute("value", stat.Value)));
            }

            return root;
        }

        /// <summary>
        /// A null element yields an empty list rather than null. Each Stat child must carry both
        /// attributes, because reading Value on a missing attribute throws.
        /// </summary>
        public static List<PlayerStat> Deserialize(XElement statsElement)
        {
            List<PlayerStat> stats = new List<PlayerStat>();

            if (statsElement != null)
            {
                foreach (XElement statElement in statsElement.Elements("Stat"))
                {
                    stats.Add(new PlayerStat(statElement.Attribute("type").Value, statElement.Attribute("value").Value));
                }
            }

            return stats;
        }
    }

    public struct AlternateTeam
    {
        public int teamId;
        public int uniformNumber;

        /// <summary>
        /// Each missing attribute leaves its field at -1; an attribute that is present must hold an
        /// integer, or int.Parse throws.
        /// </summary>
        public static AlternateTeam FromXml(XElement elem)
        {
            AlternateTeam alt = new AlternateTeam();
            alt.teamId = (elem.Attribute("teamId") == null ? -1 : int.Parse(elem.Attribute("teamId").Value));
            alt.uniformNumber = (elem.Attribute("uniformNumber") == null ? -1 : int.Parse(elem.Attribute("uniformNumber").Value));
            return alt;
        }
    }

    public class Player
    {
        private int _id = -1;
        private bool _active = true;
        private string _name = string.Empty;
        private string _description = string.Empty;
        private int _birthDate = -1;
        private string _handedness;
        private string _birthPlace;
        private int _debutDate = -1;
        private int _allStarGame = -1;
        private int _height = -1;
        private int _weight = -1;
        /// <summary>
        /// Main uniform number; GetUniformNumber falls back to it when no alternate team matches.
        /// </summary>
        private int _number = -1;
        private Team _team;
        private string _customUniform;
        private int m_model = -1;
        private int m_bodysize = 50;
        private int m_skinTone = -1;
        private int m_power = -1;
        private int m_contact = -1;
        private int m_vision = -1;
        private int m_cost;
        private bool m_assetBundle = false;
        private List<PlayerStat> m_stats;
        private string m_head = string.Empty;
        private int m_derbyBattingOrder = -1;
        private bool m_LTOActive;
        private string m_LTODesc;
        private string m_LTOExpiration;
        private string m_LTOStart;
        private DateTime m_LTOStartDateTime;
        private DateTime m_LTOExpirationDateTime;
        private bool m_champion;
        private bool m_promoOnly = false;
        private ShardData.RarityType m_rarity;
        private ShardData m_conversionData;
        /// <summary>
        /// Ids of the alternate teams only, in the same order as m_altTeams; UpdatePlayer rebuilds
        /// both lists together.
        /// </summary>
        private List<int> m_alternateTeams;
        private List<AlternateTeam> m_altTeams;
        
        public List<int> AlternateTeams { get { return m_alternateTeams; } }

        /// <summary>
        /// Returns the uniform number of the first alternate entry whose team id matches. A
        /// negative id, an empty or absent alternate list, or no match falls back to the main
        /// number, and an entry read without a uniformNumber attribute yields -1.
        /// </summary>
        public int GetUniformNumber(int teamId = -1)
        {
            if (teamId < 0 || m_altTeams == null || m_altTeams.Count == 0) return _number;

            foreach (AlternateTeam alt in m_altTeams)
            {
                if (alt.teamId == teamId) return alt.uniformNumber;
            }
            return _number;
        }

        
        public bool IsOnSale
        {
            get { return Sale != null && Sale.IsActive; }

        }
        /// <summary>
        /// Picks the first active sale in list order, or null when there are no sales or none is
        /// active; IsOnSale and Cost both depend on this.
        /// </summary>
        public SaleData Sale
        {
            get
            {
                if (Sales == null || Sales.Count == 0) return null;

                foreach (SaleData sale in Sales)
                {
                    if (sale.IsActive) return sale;
                }

                return null;
            }
        }

        public List<SaleData> Sales { get; set; }
        public List<SaleData> LTOPeriods { get; set; }
        /// <summary>
        /// Applies the same first-active rule as Sale, but to the LTO periods.
        /// </summary>
        public SaleData LTO
        {
            get
            {
                if (LTOPeriods == null || LTOPeriods.Count == 0) return null;

                foreach (SaleData sale in LTOPeriods)
                {
                    if (sale.IsActive) return sale;
                }

                return null;
            }
        }

        //is this purchased with cash?
        public bool IsPurchaseable { get; set; }

        //is this a classic HRD player?
        public bool IsClassic { get; set; }

        public bool IsLTO { get; set; }
        public int LTOYear { get; set; }

        /// <summary>
        /// Returns a bare player with id 9999 and the name "HeadSilhouette"; every other field
        /// keeps its declared default, and no stats list is created.
        /// </summary>
        public static Player GetEmptyPlayer()
        {
            var silo = new Player();

            silo._id = 9999;
            silo._name = "HeadSilhouette";

            return silo;
        }

        public Player() { }

        /// <summary>
        /// The id is read before UpdatePlayer because the default conversion data built there
        /// copies _id. A missing id attribute throws.
        /// </summary>
        public Player(XElement playerElement, Team team)
        {
            _id = Convert.ToInt32(playerElement.Attribute("id").Value);
            UpdatePlayer(playerElement, team);

        }

        public static readonly int NonHRDYear = 9999;

        public void AddSale(SaleData sale)
        {
            if (Sales == null)
            {
                Sales = new List<SaleData>();
            }

            Sales.Add(sale);
        }

        public void AddLTOPeriod(SaleData lto)
        {
            if (LTOPeriods == null)
            {
                LTOPeriods = new List<SaleData>();
            }

            LTOPeriods.Add(lto);
        }

        /// <summary>
        /// Refreshes all loaded fields from a player element. Elements such as Name, BirthDate,
        /// Number, Model, Power and Cost are required: a missing one throws when .Value is read,
        /// and a non-numeric one throws from Convert.ToInt32, leaving the fields set so far already
        /// changed.
        /// </summary>
        public void UpdatePlayer(XElement playerElement, Team team)
        {
            // A missing active attribute counts as active; any value other than "1", including
            // "true", makes the player inactive.
            string active = playerElement.Attribute("active") == null ? "1" : playerElement.Attribute("active").Value;
            _active = active == "1" ? true : false;

            _name = playerElement.Element("Name").Value;
            _description = playerElement.Element("Description").Value;
            _birthDate = Convert.ToInt32(playerElement.Element("BirthDate").Value);
            _debutDate = Convert.ToInt32(playerElement.Element("Debut").Value);
            _allStarGame = Convert.ToInt32(playerElement.Element("AllStarGame").Value);
            _height = Convert.ToInt32(playerElement.Element("Ht").Value);
            _weight = Convert.ToInt32(playerElement.Element("Wt").Value);
            _handedness = playerElement.Element("Handedness").Value;
            _birthPlace = playerElement.Element("BirthPlace").Value;
            _number = Convert.ToInt32(playerElement.Element("Number").Value);
            _team = team;
            m_model = Convert.ToInt32(playerElement.Element("Model").Value);
            m_skinTone = Convert.ToInt32(playerElement.Element("Material").Value);
            m_power = Convert.ToInt32(playerElement.Element("Power").Value);
            m_contact = Convert.ToInt32(playerElement.Element("Contact").Value);
            m_vision = playerElement.Element("Vision") == null ? 0 : Convert.ToInt32(playerElement.Element("Vision").Value);
            m_cost = Convert.ToInt32(playerElement.Element("Cost").Value);
            m_stats = PlayerStat.Deserialize(playerElement.Element("Stats"));

            // A missing AssetBundle or Head element keeps the value already held, whereas the
            // other optional elements reset to a default on every update.
            m_assetBundle = playerElement.Element("AssetBundle") == null ? m_assetBundle : bool.Parse(playerElement.Element("AssetBundle").Value);
            m_head = playerElement.Element("Head") == null ? m_head : playerElement.Element("Head").Value;
            m_derbyBattingOrder = playerElement.Element("DerbyBattingOrder") == null ? -1 : Convert.ToInt32(playerElement.Element("DerbyBattingOrder").Value);
            // Champion is read as a 16-bit integer first, so "1" or any other nonzero number is
            // true, while a text value such as "true" throws.
            m_champion = playerElement.Element("Champion") == null ? false : Convert.ToBoolean(Convert.ToInt16(playerElement.Element("Champion").Value));

            m_rarity = playerElement.Element("Rarity") == null ? ShardData.RarityType.Common : ParseRarity(playerElement.Element("Rarity").Value);

            // Without a Conversion element, the player converts to a level-1 player shard of its
            // own id and rarity.
            if (playerElement.Element("Conversion") == null)
            {
                m_conversionData = new ShardData()
                {
                    Id = _id,
                    Level = 1,
                    Rarity = m_rarity,
                    Type = ShardData.ShardType.Player
                };
            }
            else
            {
                m_conversionData = ShardData.CreateFromXmlData(playerElement.Element("Conversion").Element("Player"));
            }

            // Both lists are replaced, so sales or periods added earlier through AddSale or
            // AddLTOPeriod are dropped on reload.
            Sales = playerElement.Element("Sales") == null ? new List<SaleData>() : SaleData.ParseSaleList(playerElement.Element("Sales"));
            LTOPeriods = playerElement.Element("LTO") == null ? new List<SaleData>() : SaleData.ParseSaleList(playerElement.Element("LTO"));

            IsPlaceholder = playerElement.Attribute("placeholder") == null ? false : true;

            // The presence of an LTO element, even one with no periods inside, marks the player as
            // limited-time. Its year attribute is optional and defaults to
            // User.CURRENT_DERBY_YEAR.
            if (playerElement.Element("LTO") == null)
            {
                IsLTO = false;
                LTOYear = 0;
            }
            else
            {
                IsLTO = true;
                LTOYear = playerElement.Element("LTO").Attribute("year") == null ? User.CURRENT_DERBY_YEAR : Convert.ToInt32(playerElement.Element("LTO").Attribute("year").Value);
            }

            IsClassic = playerElement.Element("ClassicPlayer") == null ? false : true;
            IsPurchaseable = playerElement.Element("NoPurchase") == null ? true : false;

            // Both alternate-team lists are recreated on every update, so entries from an earlier
            // load don't remain.
            m_altTeams = new List<AlternateTeam>();
            m_alternateTeams = new List<int>();

            if (playerElement.Element("AlternateTeams") != null)
            {
                foreach (XElement elem in playerElement.Element("AlternateTeams").Elements("AlternateTeam"))
                {

                    m_altTeams.Add(AlternateTeam.FromXml(elem));
                }

                foreach (AlternateTeam alt in m_altTeams) m_alternateTeams.Add(alt.teamId);
            }
        }

        /// <summary>
        /// Parses by enum member name. An unrecognized string is logged and treated as Common, so a
        /// bad Rarity value does not stop the load.
        /// </summary>
        public static ShardData.RarityType ParseRarity(string rarityString)
        {
            try
            {
                return (ShardData.RarityType)System.Enum.Parse(typeof(ShardData.RarityType), rarityString);
            }
            catch(System.Exception e)
            {
                Debug.LogError("Cannot parse rarity: " + e.Message);
                return ShardData.RarityType.Common;
            }
        }

        /// <summary>
        /// The cast truncates toward zero, so 90.9 minutes remaining gives 90; with no active LTO
        /// period the result is 0.
        /// </summary>
        public int GetLTOMinutesRemaining()
        {
            if (LTO == null) return 0;

            return (int)LTO.TimeRemaining.TotalMinutes;
        }

        /// <summary>
        /// Returns the first stat of the given type, or logs an error and returns null. m_stats is
        /// assigned only by UpdatePlayer, so this needs a player that was loaded from XML.
        /// </summary>
        public PlayerStat GetStat(PlayerStat.eType type)
        {
            var stat = m_stats.Find(x => x.Type == type);

            if (stat == null)
            {
                Debug.LogError("Could not find stat " + type.ToString() + " for playerId " + Id);
            }

            return stat;
        }

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public bool Active { get { return _active; } }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Returns everything after the first space, or the whole name when it has no space; "Al Bo
        /// Cy" gives "Bo Cy".
        /// </summary>
        public string LastName
        {
            get
            {
                int dex = _name.IndexOf(' ');

                return dex < 0 ? _name : _name.Substring(dex + 1);
            }
        }

        public string Description
        {
            get { return _description; }
        }

        public int BirthDate
        {
            get { return _birthDate; }
        }

        public int DebutDate
        {
            get { return _debutDate; }
        }

        public int AllStarGame
        {
            get { return _allStarGame; }
        }

        public int Height
        {
            get { return _height; }
        }

        public int Weight
        {
            get { return _weight; }
        }

        public string Handedness { get { return _handedness; } }

        /// <summary>
        /// Uses an exact, case-sensitive match, so "left" or a null handedness gives false.
        /// </summary>
        public bool ShouldBatLeft
        {
            get
            {
                return _handedness == "Left";
            }
        }

        public string BirthPlace
        {
            get { return _birthPlace; }
        }

        public int Number
        {
            get { return _number; }
        }

        public Team Team
        {
            get { return _team; }
        }

        public string CustomUniform
        {
            get
            {
                return _customUniform;
            }
        }

        public int Model
        {
            get { return m_model; }
        }

        public int BodySize
        {
            get { return m_bodysize; }
        }

        public int SkinTone
        {
            get { return m_skinTone; }
        }

        public int Power
        {
            get { return m_power; }
        }

        public int Contact
        {
            get { return m_contact; }
        }

        public int Vision
        {
            get { return m_vision; }
        }

        /// <summary>
        /// While a sale is active this returns the sale's SalePrice in place of the base cost. Tier
        /// reads m_cost directly and so ignores sales.
        /// </summary>
        public int Cost
        {
            get
            {
                if (IsOnSale)
                    return Sale.SalePrice;

                return m_cost;
            }
        }

        public List<PlayerStat> Stats
        {
            get { return m_stats; }
        }

        public bool AssetBundle
        {
            get { return m_assetBundle; }
        }

        public string Head
        {
            get { return m_head; }
        }

        public int DerbyBattingOrder
        {
            get { return m_derbyBattingOrder; }
        }

        /// <summary>
        /// LTO only ever returns an active period, so this is true exactly when an active period
        /// exists.
        /// </summary>
        public bool LTOActive
        {
            get { return LTO != null && LTO.IsActive; }
        }

        public string LTODesc
        {
            get { return m_LTODesc; }
        }

        public bool Champion { get { return m_champion; } }

        //if this player never appears in HRD, no Matter what
        public bool PromoOnly { get { return m_promoOnly; } }

        public bool IsHRDPlayer
        {
            get { return !IsLTO && !IsClassic; }
        }

        /// <summary>
        /// Checks classic first, then limited-time, then champion. A classic player shows "CLASSIC"
        /// even if it is also a champion, an LTO player with year 2020 shows "LTD 2020", and a
        /// champion with AllStarGame 2015 shows "2015 CHAMP".
        /// </summary>
        public string YearString
        {
            get
            {
                if (IsClassic) return "CLASSIC";
                if (IsLTO) return "LTD " + LTOYear;

                if (Champion)
                {
                    return AllStarGame.ToString() + " CHAMP";
                }

                return AllStarGame.ToString();
            }
        }

        public ShardData.RarityType Rarity { get { return m_rarity; } }

        public ShardData ConversionData { get { return m_conversionData; } }

        /// <summary>
        /// Strips spaces from the name and appends the all-star value without its first two
        /// characters; "Al Bo" with 2015 gives "AlBo15".
        /// </summary>
        public string IconSpriteName
        {
            get
            {
                var name = Name.Replace(" ", string.Empty);
                var id = AllStarGame.ToString().Substring(2);

                return name + id;
            }
        }

        /// <summary>
        /// Removes the player from the old team's roster before adding it to the new one, then
        /// records the new team. Passing null only detaches the player.
        /// </summary>
        public void ChangeTeam(Team newTeam)
        {
            if (_team != null)
            {
                _team.RemovePlayer(this);
            }

            if (newTeam != null)
            {
                newTeam.AddPlayer(this);
            }

            _team = newTeam;
        }

        /// <summary>
        /// Uses the base cost and ignores sales: 700 or more is tier 1, 300 to 699 is tier 2, and
        /// anything lower is tier 3.
        /// </summary>
        public int Tier
        {
            get
            {
                if (m_cost >= 700) return 1;
                if (m_cost >= 300) return 2;
                return 3;
            }
        }

        /// <summary>
        /// Copies identity, display and team fields only; ratings, stats and sales stay as they
        /// were. The cost taken is the source's current Cost, which is its sale price while a sale
        /// is active. The team is assigned directly, without the roster updates that ChangeTeam
        /// makes.
        /// </summary>
        public void Copy(Player player)
        {
            _id = player.Id;
            _name = player.Name;
            _description = player.Description;
            _number = player.Number;
            _team = player.Team;
            m_cost = player.Cost;
            _customUniform = player.CustomUniform;
        }

        public string BirthdateString()
        {
            return DateString(BirthDate);
        }

        public string DebutString()
        {
            return DateString(DebutDate);
        }

        /// <summary>
        /// Treats the integer as yyyymmdd: 19870315 gives day 15, month 3 and year 1987, formatted
        /// as "Mar 15, 1987" in the current culture. A month or day out of range, such as from the
        /// -1 default, makes the DateTime constructor throw.
        /// </summary>
        private string DateString(int dateString)
        {
            int day = dateString % 100;
            int month = (dateString / 100) % 100;
            int year = dateString / 10000;

            return new DateTime(year, month, day).ToString("MMM dd, yyyy");
        }

        /// <summary>
        /// Splits total inches into feet and inches: 74 gives 6'2".
        /// </summary>
        public string HeightString() { return string.Format("{0}'{1}\"", Height / 12, Height % 12); }

        public string PrintableShort() { return string.Format("{0}({1})", Name, Id); }

        /// <summary>
        /// Set by UpdatePlayer from the presence of a placeholder attribute on the player element.
        /// </summary>
        public bool IsPlaceholder;

        public bool InactiveLTO;
    }
}
