/*
 * Loads player level tiers from XML, grouping each Level element under its Rank string, and reads
 * two unlock levels. The same structure can be written back out. TunableLevels handles the
 * grouping and unlock settings and hands each Level element's attributes to TunableLevel, whose
 * Serialize mirrors its constructor.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;
using System;
using System.Linq;

namespace ObjectPersistence
{
	public class TunableLevels
	{
		public readonly Dictionary<string, List<TunableLevel>> LevelDictionary;
		public readonly int ActiveBoostUnlock;
        public readonly int MultiplayerUnlock;

		public TunableLevels(XElement element)
		{
			// Within a rank, levels keep their XML order; ranks are grouped together but not
			// sorted.
			LevelDictionary = new Dictionary<string, List<TunableLevel>>();

			foreach (XElement levelInfo in element.Elements("Level"))
			{
				TunableLevel tunable = new TunableLevel(levelInfo);

				if(!LevelDictionary.ContainsKey(tunable.Rank))
				{
					LevelDictionary.Add(tunable.Rank, new List<TunableLevel>());
				}

				LevelDictionary[tunable.Rank].Add(tunable);
			}

            // Each unlock value is read from the child element's level attribute and defaults to 3
            // when that child is absent.
            if (element.Element("ActiveBoostUnlock") != null)
            {
			    ActiveBoostUnlock = Int32.Parse(element.Element("ActiveBoostUnlock").Attribute("level").Value);
            }
            else
            {
                ActiveBoostUnlock = 3;
            }

			if (element.Element("MultiplayerUnlock") != null)
			{
				MultiplayerUnlock = Int32.Parse(element.Element("MultiplayerUnlock").Attribute("level").Value);
			}
			else
			{
				MultiplayerUnlock = 3;
			}
		}

        public XElement Serialize()
        {
            XElement list = new XElement("Levels");

            // Output is grouped by rank in the dictionary's enumeration order, so element order
            // can differ from the source XML when ranks were interleaved.
            foreach (string rankKey in LevelDictionary.Keys)
            {
                list.Add((from lvl in LevelDictionary[rankKey]
                        select lvl.Serialize()));
            }

            // Both unlock values are always written, defaults included, so parsing the output
            // again gives the same numbers.
            list.Add(new XElement("ActiveBoostUnlock", new XAttribute("level", ActiveBoostUnlock)));
            list.Add(new XElement("MultiplayerUnlock", new XAttribute("level", MultiplayerUnlock)));

            return list;
        }
    }

	public class TunableLevel
	{
		public readonly int Level;
		public readonly string Rank;
		public readonly long LowBound;
		public readonly long HighBound;
		public readonly PackData.PackType PackReward;

		public TunableLevel(XElement element)
		{
			Level = Convert.ToInt32(element.Attribute("id").Value);
            Rank = element.Attribute("Rank").Value;
			LowBound = Convert.ToInt64(element.Attribute("LowBound").Value);
			HighBound = Convert.ToInt64(element.Attribute("HighBound").Value);

			// A missing PackReward falls back to Ember. Serialize always writes the attribute, so
			// re-serialized XML makes that default explicit.
			PackReward = element.Attribute("PackReward") == null ? PackData.PackType.Ember : PackData.ParsePackLevel(element.Attribute("PackReward").Value);
		}

        public XElement Serialize()
        {
            XElement list = new XElement("Level",
                                new XAttribute("id", Level),
                                new XAttribute("Rank", Rank),
                                new XAttribute("LowBound", LowBound),
                                new XAttribute("HighBound", HighBound),
                                new XAttribute("PackReward", PackReward.ToString())
                                );

            return list;
        }

		public void Print()
		{
			Debug.Log(string.Format("{0} {1} {2} {3} {4}", Level.ToString(), Rank, LowBound.ToString(), HighBound.ToString(), PackReward.ToString()));
		}
    }
}
