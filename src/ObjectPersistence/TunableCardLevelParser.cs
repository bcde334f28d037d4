using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;
using System;
using System.Linq;

namespace ObjectPersistence
{
	/// <summary>
	/// Per-rarity lists of level entries. List index i holds the requirements and bonus for
	/// reaching level i+1. Lookups use list position, not the level attribute, so the XML must list
	/// levels in order.
	/// </summary>
	public class TunableCardLevels
	{
        public Dictionary<ShardData.RarityType, List<CardLevel>> CardLevels;

        /// <summary>
        /// Leaves CardLevels null; it must be assigned before any getter runs.
        /// </summary>
        public TunableCardLevels(){}

		public TunableCardLevels(XElement element)
		{
            CardLevels = new Dictionary<ShardData.RarityType, List<CardLevel>>();

            //If no XML element config is defined for levels
            if (element == null) return;

            foreach(XElement rarity in element.Elements())
            {
                ShardData.RarityType ParsedRarity = Player.ParseRarity(rarity.Name.ToString());

                // A rarity element that appears twice appends to the same list.
                if (!CardLevels.ContainsKey(ParsedRarity))
                {
                    CardLevels.Add(ParsedRarity, new List<CardLevel>());
                }

                foreach (XElement level in rarity.Elements())
                {

                    try
                    {
                        // A level that fails to parse is skipped, so every later entry moves down
                        // one index.
                        CardLevels[ParsedRarity].Add(new CardLevel(level));

                    }
                    catch(Exception e)
                    {
                        Debug.LogError("Unable to parse player level");

                    }
                }
            }
		}

        #region Getters

        /// <summary>
        /// Gets the current card level data of a specified rarity
        /// </summary>
        /// <param name="rarity">Rarity for which to get data</param>
        /// <param name="currentLevel">Current card level</param>
        public CardLevel GetCurrentCardLevelData(ShardData.RarityType rarity, int currentLevel)
        {
           if(CardLevels.ContainsKey(rarity) && CardLevels[rarity].Count >= currentLevel)
            {
                // Level n is stored at index n-1, so level 3 reads index 2.
                return CardLevels[rarity][currentLevel - 1];
            }

            return null;
        }

        /// <summary>
        /// Gets the maximum card level achievable for specified rarity
        /// </summary>
        /// <param name="rarity">Rarity for which to get level for</param>
        public int GetMaxLevel(ShardData.RarityType rarity)
        {
            // Uses the level attribute of the last entry, and returns 0 when the rarity has no
            // table.
            return CardLevels.ContainsKey(rarity) ? CardLevels[rarity][CardLevels[rarity].Count - 1].level : 0;
        }

        /// <summary>
        /// Gets the next card level data of a specified rarity
        /// </summary>
        /// <param name="rarity">Rarity for which to get data</param>
        /// <param name="currentLevel">Current card level</param>
        public CardLevel GetNextCardLevelData(ShardData.RarityType rarity, int currentLevel)
        {
            //Note next level is not current level - 1 because list indexing starts at 0. So next level would be list[currentLevel]
            if (CardLevels.ContainsKey(rarity) && CardLevels[rarity].Count > currentLevel)
            {
                // Level 0 gets index 0, the unlock entry. The top level gets null.
                return CardLevels[rarity][currentLevel];
            }

            return null;
        }
#endregion


        #region Modifier Value getters

        /// <summary>
        /// Returns a list of all power modifier values for rarity
        /// </summary>
        private List<float> PowerValues(ShardData.RarityType rarity)
        {
            List<float> values = new List<float>();

            if (CardLevels.ContainsKey(rarity))
            {
                for (int i = 0; i < CardLevels[rarity].Count; i++)
                {
                    values.Add(CardLevels[rarity][i].power);
                }
            }

            return values;
        }

        /// <summary>
        /// Returns a list of all contact modifier values for rarity
        /// </summary>
        private List<float> ContactValues(ShardData.RarityType rarity)
        {
            List<float> values = new List<float>();

            if (CardLevels.ContainsKey(rarity))
            {
                for (int i = 0; i < CardLevels[rarity].Count; i++)
                {
                    values.Add(CardLevels[rarity][i].contact);
                }
            }
                
            return values;
        }

        /// <summary>
        /// Returns a list of all vision modifier values for rarity
        /// </summary>
        private List<float> VisionValues(ShardData.RarityType rarity)
        {
            List<float> values = new List<float>();

            if (CardLevels.ContainsKey(rarity))
            {
                for (int i = 0; i < CardLevels[rarity].Count; i++)
                {
                    values.Add(CardLevels[rarity][i].vision);
                }
            }

            return values;
        }
        #endregion

        #region Getters for final modified values 
        /// <summary>
        /// Calculates the new value based on multpliers from a list
        /// </summary>
        /// <param name="levels">List of floats that represent percentages. 0.05 = 5%</param>
        /// <param name="level">Level you want to calculate the modified value at</param>
        /// <param name="startValue">Starting value of the modified value</param>
        protected virtual int GetModifiedValue(List<float> levels, int level, int startValue)
        {
            // Each applied entry multiplies the running value, so bonuses compound. With a start
            // of 50, entries [0.1, 0.2] and level 2, the result is 50 → 55 → 66. A card at level n
            // gets the first n entries.
            if (levels == null || levels.Count == 0)
            {
                return startValue;
            }

            float modifier = (float)startValue;

            for (int i = 0; i < levels.Count; i++)
            {
                //If we want the addive total of levels 3-5 then we only want to get the added up value of levels 0 to 2
                if (i >= level)
                {
                    break;
                }

                // Zero or negative entries are skipped, so a stat never drops below its start.
                if (levels[i] > 0)
                {
                    modifier += modifier * levels[i];
                }
            }

            return Mathf.RoundToInt(modifier);
        }

        /// <summary>
        /// Gets the value power rating of a card at a specific level
        /// </summary>
        public int GetPowerModifier(ShardData.RarityType rarity, int level, int startingPower)
        {
            return GetModifiedValue(PowerValues(rarity), level, startingPower);
        }

        /// <summary>
        /// Gets the value contact rating of a card at a specific level
        /// </summary>
        public int GetContactModifier(ShardData.RarityType rarity, int level, int startingContact)
        {
            return GetModifiedValue(ContactValues(rarity), level, startingContact);
        }

        /// <summary>
        /// Gets the value vision rating of a card at a specific level
        /// </summary>
        public int GetVisionModifier(ShardData.RarityType rarity, int level, int startingVision)
        {
            return GetModifiedValue(VisionValues(rarity), level, startingVision);
        }

#endregion

        public class CardLevel
        {
            public int level;
            public int shards;
            public int cost;
            public float power;
            public float contact;
            public float vision;

            public CardLevel(XElement elem)
            {
                level = int.Parse(elem.Attribute("level").Value);
                shards = int.Parse(elem.Attribute("shards").Value);
                cost = int.Parse(elem.Attribute("cost").Value);
                // XML values are percentages. "5" becomes 0.05.
                power = float.Parse(elem.Attribute("power").Value, System.Globalization.CultureInfo.InvariantCulture) / 100.0f;
                contact = float.Parse(elem.Attribute("contact").Value, System.Globalization.CultureInfo.InvariantCulture) / 100.0f;
                vision = float.Parse(elem.Attribute("vision").Value, System.Globalization.CultureInfo.InvariantCulture) / 100.0f;
            }
        }
    }

    /// <summary>
    /// Equipment adds bonuses as flat points instead of compounding them.
    /// </summary>
    public class TunableEquipmentLevels: TunableCardLevels
    {
        public TunableEquipmentLevels(XElement element) : base(element)
        {
        }

        protected override int GetModifiedValue(List<float> levels, int level, int startValue)
        {
            if (levels == null || levels.Count == 0)
            {
                return startValue;
            }

            float modifier = (float)startValue;
            for (int i = 0; i < levels.Count; i++)
            {
                //If we want the addive total of levels 3-5 then we only want to get the added up value of levels 0 to 2
                if (i >= level)
                {
                    break;
                }

                if (levels[i] > 0)
                {
                    // Multiplying by 100 restores the XML number. With a start of 50, entries
                    // [0.05, 0.10] and level 2, the result is 50 + 5 + 10 = 65.
                    modifier += levels[i] * 100f;
                }
            }

            return Mathf.RoundToInt(modifier);
        }
    }

    /// <summary>
    /// Keeps the base compounding rule unchanged.
    /// </summary>
    public class TunableUniformLevels : TunableCardLevels
    {
        public TunableUniformLevels(XElement element) : base(element)
        {
        }

    }
}
