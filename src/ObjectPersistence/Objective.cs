/*
 * Builds one objective from the attributes of an XML element: the goal, rewards and level range,
 * plus filter fields that default to -1, empty, None or Any when absent. Three private helpers
 * read the attributes, and the type of the default value picks which one runs, so each field's
 * default also fixes how its text is parsed. A present attribute with bad text throws rather than
 * falling back.
 */
using System;
using System.Xml.Linq;

namespace ObjectPersistence
{
    public class Objective
    {
        /// <summary>
        /// Read from the category attribute by name, with GameSession as the default.
        /// </summary>
        public enum Category
        {
            HomeRunTotal,
            HomeRunDistance,
            DerbyPlace,
            GameSession,
            MultiplayerVictory,
            ArcadePoints,
            OpenPack,
            CollectCard
        }

        public string id;
        public Category category;
        public string title;
        public string description;
        public int goal;
        public int value;
        public int CoinReward;
        public int MlbuckReward;
        public int MinimumLevel;
        public int MaximumLevel;
        public bool singleSession;

        public eGameMode gameMode;
        public int playerId;
        public int playerTeam;
        public int year;
        public string playerLeague;
        public string playerDivision;
        public int stadiumId;
        public string stadiumLeague;
        public string stadiumDivision;
        public EquipmentStore.eEquipmentType equipmentType;
        public int equipmentId;
        public int consumableId;
        public ShardData.ShardType cardType;
        public ShardData.RarityType rarity;
        public ArcadeObjectivesManager.BallHitObject hitTarget;
        public BallBase.eBallType ballType;
        public BallBase.HomeRunField homeRunField;
        public int minimumDistance;
        public string landmarkId;
        public int placeValue;
        public string pack;

        public Objective(XElement element)
        {
            id = Attr(element, "id", string.Empty);
            category = AttrEnum(element, "category", Category.GameSession);
            title = Attr(element, "title", string.Empty);
            description = Attr(element, "description", string.Empty);
            goal = Attr(element, "goal", 1);
            value = Attr(element, "value", 0);
            CoinReward = Attr(element, "coins", 0);
            // MlbuckReward comes from the attribute named seltalor, not one matching the field
            // name.
            MlbuckReward = Attr(element, "seltalor", 0);
            MinimumLevel = Attr(element, "minLevel", 0);
            // With no maxLevel attribute, any level up to int.MaxValue qualifies.
            MaximumLevel = Attr(element, "maxLevel", int.MaxValue);
            // Parsed as an int, so only 1 sets the flag; text such as true throws in int.Parse.
            singleSession = Attr(element, "singleSession", 0) == 1;

            gameMode = AttrEnum(element, "gameMode", eGameMode.Any);
            playerId = Attr(element, "playerId", -1);
            playerTeam = Attr(element, "playerTeam", -1);
            year = Attr(element, "year", -1);
            playerLeague = Attr(element, "playerLeague", string.Empty);
            playerDivision = Attr(element, "playerDivision", string.Empty);
            stadiumId = Attr(element, "stadiumId", -1);
            stadiumLeague = Attr(element, "stadiumLeague", string.Empty);
            stadiumDivision = Attr(element, "stadiumDivision", string.Empty);
            equipmentType = AttrEnum(element, "equipmentType", EquipmentStore.eEquipmentType.None);
            equipmentId = Attr(element, "equipmentId", -1);
            consumableId = Attr(element, "consumableId", -1);
            cardType = AttrEnum(element, "cardType", ShardData.ShardType.None);
            rarity = AttrEnum(element, "rarity", ShardData.RarityType.Unknown);
            hitTarget = AttrEnum(element, "hitTarget", ArcadeObjectivesManager.BallHitObject.NONE);
            ballType = AttrEnum(element, "ballType", BallBase.eBallType.Any);
            homeRunField = AttrEnum(element, "homeRunField", BallBase.HomeRunField.Out);
            minimumDistance = Attr(element, "minimumDistance", 0);
            landmarkId = Attr(element, "landmarkId", string.Empty);
            // placeValue reads the attribute named place.
            placeValue = Attr(element, "place", 1);
            pack = Attr(element, "pack", string.Empty);
        }

        /// <summary>
        /// A missing attribute returns the default; a present but empty attribute returns an empty
        /// string, not the default.
        /// </summary>
        private static string Attr(XElement element, string name, string defaultValue)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? defaultValue : attribute.Value;
        }

        private static int Attr(XElement element, string name, int defaultValue)
        {
            XAttribute attribute = element.Attribute(name);
            // For example goal="5" gives 5, goal="five" throws FormatException, and an absent goal
            // gives the default 1.
            return attribute == null ? defaultValue : int.Parse(attribute.Value);
        }

        private static T AttrEnum<T>(XElement element, string name, T defaultValue) where T : struct
        {
            XAttribute attribute = element.Attribute(name);
            // Enum.Parse matches names case-sensitively and also accepts numeric text; an unknown
            // name throws ArgumentException.
            return attribute == null ? defaultValue : (T)Enum.Parse(typeof(T), attribute.Value);
        }
    }
}
