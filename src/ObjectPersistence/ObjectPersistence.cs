/*
 * Models a season's reward track and moves it between SmartFox ISFSObject payloads and XML
 * elements; lists of season progress go to and from JSON through Unity's JsonUtility. Season
 * loading builds each SeasonPathMilestone, and each milestone builds its two SeasonReward objects.
 * Both Season loaders sort the milestones by pointsNeeded, and the lookup helpers rely on that
 * order. The Season, milestone and reward parsers catch any exception and return null instead of
 * throwing. MilestoneProgress combines a loaded season with a player's point total to place them
 * between two milestones, and CollectedGameReward records the points from one finished game along
 * with its end time.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectPersistence
{
    /// <summary>
    /// Holds the season's id, name, active window and reward track; the milestone lookups below
    /// assume rewardPath is sorted ascending by pointsNeeded, which both loaders guarantee.
    /// </summary>
    public class Season
    {
        public int id;
        public string name;
        public DateTime startDate;
        public DateTime endDate;
        public List<SeasonPathMilestone> rewardPath;
        /// <summary>
        /// Both bounds are strict; when a loader found no dates they are MinValue and MaxValue, so
        /// such a season counts as active at any time.
        /// </summary>
        public bool IsActive() { return startDate < TimeUtil.Now() && endDate > TimeUtil.Now(); }

        /// <summary>
        /// The totalProgress argument is not read; this returns the last, highest-threshold
        /// milestone and throws ArgumentOutOfRangeException on an empty track.
        /// </summary>
        public SeasonPathMilestone FinalMilestone(int totalProgress)
        {
            return rewardPath[rewardPath.Count - 1];
        }

        /// <summary>
        /// Returns the first milestone whose threshold is strictly above the total, which is the
        /// lowest one not yet reached because of the sort. With thresholds 100, 250 and 400, a
        /// total of 250 returns the 400 milestone, and a total of 400 or more returns null, meaning
        /// every milestone is reached.
        /// </summary>
        public SeasonPathMilestone NextMilestone(int totalProgress)
        {
            foreach (var milestone in rewardPath)
            {
                if (milestone.pointsNeeded > totalProgress)
                {
                    return milestone;
                }
            }

            return null;
        }

        /// <summary>
        /// IndexOf compares by reference here, so only instances taken from rewardPath are found;
        /// any other object gives -1.
        /// </summary>
        public int GetIndexOfMilestone(SeasonPathMilestone milestone)
        {
            return rewardPath.IndexOf(milestone);
        }

        public SeasonPathMilestone GetMilestoneAtIndex(int index)
        {
            return rewardPath[index];
        }

        public SeasonPathMilestone GetLastMilestone()
        {
            return rewardPath[rewardPath.Count - 1];
        }

        /// <summary>
        /// Because the track is sorted, the last threshold is the total needed to finish the
        /// season.
        /// </summary>
        public int TotalPointsToCompleteSeason()
        {
            return GetLastMilestone().pointsNeeded;
        }

        /// <summary>
        /// Dates are written with the invariant culture, which is the culture FromXml parses them
        /// with, and each milestone becomes a Milestone child element.
        /// </summary>
        public XElement ToXml()
        {
            var season = new XElement("Season");
            season.SetAttributeValue("id", id);
            season.SetAttributeValue("name", name);
            season.SetAttributeValue("startDate", startDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
            season.SetAttributeValue("endDate", endDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
            foreach (var milestone in rewardPath)
            {
                season.Add(milestone.ToXml());
            }

            return season;
        }

        public static Season FromSFS(ISFSObject sfs)
        {
            try
            {
                Season season = new Season();
                season.id = sfs.GetInt("id");
                season.name = sfs.GetUtfString("name");
                var sd = sfs.GetUtfString("startDate");
                var ed = sfs.GetUtfString("endDate");
                // A missing start or end date leaves that side of the window open.
                // Convert.ToDateTime without a provider reads the string in the current thread
                // culture.
                season.startDate = String.IsNullOrEmpty(sd) ? DateTime.MinValue : Convert.ToDateTime(sd);
                season.endDate = string.IsNullOrEmpty(ed) ? DateTime.MaxValue : Convert.ToDateTime(ed);
                var pathArray = sfs.GetSFSArray("rewardPath");
                season.rewardPath = pathArray.ToList(SeasonPathMilestone.FromSFS);
                // The sort is stable, so milestones that share a threshold keep their incoming
                // order.
                season.rewardPath = season.rewardPath.OrderBy(ms => ms.pointsNeeded).ToList();
                return season;
            }
            catch
            {
                return null;
            }
        }

        public static Season FromXml(XElement elem)
        {
            if (elem == null)
            {
                return null;
            }

            try
            {
                Season season = new Season();
                // A non-numeric id makes Int32.Parse throw, and the catch below then turns the
                // whole season into null.
                season.id = elem.Attribute("id") == null ? 0 : Int32.Parse(elem.Attribute("id").Value);
                season.name = elem.Attribute("name") == null ? string.Empty : elem.Attribute("name").Value;
                var sd = elem.Attribute("startDate") == null ? string.Empty : elem.Attribute("startDate").Value;
                var ed = elem.Attribute("endDate") == null ? string.Empty : elem.Attribute("endDate").Value;
                season.startDate = String.IsNullOrEmpty(sd) ? DateTime.MinValue : Convert.ToDateTime(sd, System.Globalization.CultureInfo.InvariantCulture);
                season.endDate = String.IsNullOrEmpty(ed) ? DateTime.MaxValue : Convert.ToDateTime(ed, System.Globalization.CultureInfo.InvariantCulture);
                if (elem.Elements("Milestone") != null)
                {
                    // A Season element with no Milestone children gives an empty track. Select
                    // keeps null results from SeasonPathMilestone.FromXml, and the key selector in
                    // the sort below then throws on them, so the whole season comes back null.
                    season.rewardPath = elem.Elements("Milestone").Select(SeasonPathMilestone.FromXml).ToList();
                }
                else
                {
                    season.rewardPath = new List<SeasonPathMilestone>();
                }

                season.rewardPath = season.rewardPath.OrderBy(ms => ms.pointsNeeded).ToList();
                return season;
            }
            catch
            {
                return null;
            }
        }
    }

    [Serializable]
    public class SeasonPathMilestone
    {
        public int pointsNeeded;
        public SeasonReward freeReward;
        public SeasonReward premiumReward;


        /// <summary>
        /// Both rewards must be non-null because each one is asked for its own element; the
        /// FreeReward and PremiumReward names are the ones FromXml looks up.
        /// </summary>
        public XElement ToXml()
        {
            XElement milestone = new XElement("Milestone");
            milestone.SetAttributeValue("pointsNeeded", pointsNeeded);
            milestone.Add(freeReward.ToXml("FreeReward"));
            milestone.Add(premiumReward.ToXml("PremiumReward"));
            return milestone;
        }

        public static SeasonPathMilestone FromSFS(ISFSObject sfs)
        {
            try
            {
                var milestone = new SeasonPathMilestone();
                milestone.pointsNeeded = sfs.GetInt("pointsNeeded");
                // If a reward payload fails to parse, SeasonReward.FromSFS returns null and the
                // milestone keeps a null reward instead of failing as a whole.
                milestone.freeReward = SeasonReward.FromSFS(sfs.GetSFSObject("freeReward"));
                milestone.premiumReward = SeasonReward.FromSFS(sfs.GetSFSObject("premiumReward"));
                return milestone;
            }
            catch
            {
                return null;
            }
        }

        public static SeasonPathMilestone FromXml(XElement elem)
        {
            try
            {
                // A missing threshold becomes 0, and a missing reward child element becomes a null
                // reward.
                return new SeasonPathMilestone
                {
                    pointsNeeded = elem.Attribute("pointsNeeded") == null
                        ? 0
                        : Int32.Parse(elem.Attribute("pointsNeeded").Value),
                    freeReward = SeasonReward.FromXml(elem.Element("FreeReward")),
                    premiumReward = SeasonReward.FromXml(elem.Element("PremiumReward"))
                };
            }
            catch
            {
                return null;
            }
        }
    }

    [Serializable]
    public class SeasonReward
    {
        /// <summary>
        /// Members are stored by name through ToString and read back with Enum.Parse, which is
        /// case-sensitive, so renaming a member breaks data that is already saved.
        /// </summary>
        public enum RewardType
        {
            None,
            Coin,
            MLBuck,
            Pack,
            Shard,
            Stadium
        }

        public RewardType rewardType;

        //only fill out the params based on the type
        public int coins;
        public int seltalor;
        /// <summary>
        /// Comma-separated list of pack entries; see PackStrings.
        /// </summary>
        public string packs;
        public ShardData.ShardType shardType;
        public int shardId;
        public int shards;
        public int stadiumId;

        /// <summary>
        /// Splits on commas without trimming, so "a, b" gives "a" and " b". An empty string gives
        /// one empty entry, and a null string throws.
        /// </summary>
        public string[] PackStrings()
        {
            return packs.Split(',');
        }

        /// <summary>
        /// Only positive counts and ids, a non-empty packs string and a non-None shard type are
        /// written. FromXml reads a missing shardId or stadiumId back as -1, so a stadiumId of 0 is
        /// omitted here and returns as -1.
        /// </summary>
        public XElement ToXml(string name)
        {
            XElement rewardElem = new XElement(name);
            rewardElem.SetAttributeValue("rewardType", rewardType.ToString());
            if (coins > 0)
            {
                rewardElem.SetAttributeValue("coins", coins.ToString());
            }

            if (seltalor > 0)
            {
                rewardElem.SetAttributeValue("seltalor", seltalor.ToString());
            }

            if (!String.IsNullOrEmpty(packs))
            {
                rewardElem.SetAttributeValue("packs", packs);
            }

            if (shardType != ShardData.ShardType.None)
            {
                rewardElem.SetAttributeValue("shardType", shardType.ToString());
            }

            if (shardId > 0)
            {
                rewardElem.SetAttributeValue("shardId", shardId.ToString());
            }

            if (shards > 0)
            {
                rewardElem.SetAttributeValue("shards", shards.ToString());
            }

            if (stadiumId > 0)
            {
                rewardElem.SetAttributeValue("stadiumId", stadiumId.ToString());
            }

            return rewardElem;
        }

        /// <summary>
        /// rewardType must exactly match an enum member name, otherwise Enum.Parse throws and the
        /// reward becomes null. An empty shardType maps to None without calling ParseType.
        /// </summary>
        public static SeasonReward FromSFS(ISFSObject sfs)
        {
            try
            {
                return new SeasonReward
                {
                    rewardType = (RewardType) Enum.Parse(typeof(RewardType), sfs.GetUtfString("rewardType")),
                    coins = sfs.GetInt("coins"),
                    seltalor = sfs.GetInt("seltalor"),
                    packs = sfs.GetUtfString("packs"),
                    shardType = String.IsNullOrEmpty(sfs.GetUtfString("shardType"))
                        ? ShardData.ShardType.None
                        : ShardData.ParseType(sfs.GetUtfString("shardType"), ShardData.ShardType.None),
                    shardId = sfs.GetInt("shardId"),
                    shards = sfs.GetInt("shards"),
                    stadiumId = sfs.GetInt("stadiumId")
                };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// rewardType is the only required attribute; without it, reading .Value throws and null is
        /// returned. Missing counts default to 0 and missing ids to -1.
        /// </summary>
        public static SeasonReward FromXml(XElement elem)
        {
            if (elem == null) return null;
            try
            {
                return new SeasonReward
                {
                    rewardType = (RewardType) Enum.Parse(typeof(RewardType), elem.Attribute("rewardType").Value),
                    coins = elem.Attribute("coins") == null ? 0 : Int32.Parse(elem.Attribute("coins").Value),
                    seltalor = elem.Attribute("seltalor") == null ? 0 : Int32.Parse(elem.Attribute("seltalor").Value),
                    packs = elem.Attribute("packs") == null ? string.Empty : elem.Attribute("packs").Value,
                    shardType = elem.Attribute("shardType") == null
                        ? ShardData.ShardType.None
                        : ShardData.ParseType(elem.Attribute("shardType").Value, ShardData.ShardType.None),
                    shardId = elem.Attribute("shardId") == null ? -1 : Int32.Parse(elem.Attribute("shardId").Value),
                    shards = elem.Attribute("shards") == null ? 0 : Int32.Parse(elem.Attribute("shards").Value),
                    stadiumId = elem.Attribute("stadiumId") == null
                        ? -1
                        : Int32.Parse(elem.Attribute("stadiumId").Value)
                };
            }
            catch
            {
                return null;
            }
        }
    }

    [Serializable]
    public class SeasonProgressCollection
    {
        public List<SeasonProgress> seasons;

        public static string CollectionJsonString(List<SeasonProgress> seasons)
        {
            SeasonProgressCollection seasonColl = new SeasonProgressCollection { seasons = seasons };
            return JsonUtility.ToJson(seasonColl);
        }

        /// <summary>
        /// Returns null when JsonUtility produces no container, instead of returning an empty list.
        /// </summary>
        public static List<SeasonProgress> ParseJson(string json)
        {
            SeasonProgressCollection container = JsonUtility.FromJson<SeasonProgressCollection>(json);
            return container == null ? null : container.seasons;
        }
    }

    /// <summary>
    /// Places a point total between the milestone just passed and the next one; the milestone
    /// fields are fixed when the object is constructed.
    /// </summary>
    public class MilestoneProgress
    {
        private Season activeSeason;
        private SeasonProgress seasonProgress;
        private SeasonPathMilestone nextMilestone;
        private SeasonPathMilestone previousMilestone;
        private float nextMilestoneProgressPercentComplete;
        /// <summary>
        /// Stays at -1 when every milestone is already reached.
        /// </summary>
        private int nextMilestoneIndex = -1;
        /// <summary>
        /// One-based position of the next milestone on the track; once the track is finished it
        /// equals the milestone count.
        /// </summary>
        public int nextMilestoneLevel = 1;

        /// <summary>
        /// With thresholds 100, 250 and 400: a total of 300 gives next 400, index 2, previous 250,
        /// level 3 and (300-250)/(400-250) = 0.333. A total of 60 gives index 0, level 1 and 60/100
        /// = 0.6. A total of 500 gives level 3 and 1. An empty track throws in GetLastMilestone.
        /// </summary>
        public MilestoneProgress(Season season, SeasonProgress progress)
        {
            activeSeason = season;
            seasonProgress = progress;
            nextMilestone = activeSeason.NextMilestone(seasonProgress.totalProgress);
            if (nextMilestone == null)
            {
                nextMilestoneLevel = activeSeason.rewardPath.Count;
                    nextMilestoneProgressPercentComplete = 1;
                    previousMilestone = activeSeason.GetLastMilestone();
            }
            else
            {
                // nextMilestone is an instance taken from rewardPath, so the reference lookup
                // finds it.
                nextMilestoneIndex = activeSeason.GetIndexOfMilestone(nextMilestone);
                    if (nextMilestoneIndex > 0)
                    {
                        previousMilestone = activeSeason.GetMilestoneAtIndex(nextMilestoneIndex - 1);
                        nextMilestoneLevel = (nextMilestoneIndex + 1);
                        // The previous threshold is at most the total and the next one is above
                        // it, so the divisor is positive.
                        nextMilestoneProgressPercentComplete = (seasonProgress.totalProgress - previousMilestone.pointsNeeded) / (float)(nextMilestone.pointsNeeded - previousMilestone.pointsNeeded);

                    }
                    else
                    {
                        nextMilestoneLevel = 1;
                        nextMilestoneProgressPercentComplete = seasonProgress.totalProgress / (float)nextMilestone.pointsNeeded;

                    }
            }
        }
        
        /// <summary>
        /// Points earned inside the current segment, e.g. 300 - 250 = 50 in the example above. Once
        /// the track is finished it returns the final threshold, so progress equals the points
        /// needed.
        /// </summary>
        public int CurrentMilestoneProgress()
        {
            if (nextMilestone == null)
                {
                    return previousMilestone.pointsNeeded;
            }
            else if (nextMilestoneIndex > 0)
                    return seasonProgress.totalProgress - previousMilestone.pointsNeeded;
            else
               return seasonProgress.totalProgress;
        }
        /// <summary>
        /// Width of the current segment, e.g. 400 - 250 = 150; the first segment runs from zero up
        /// to the first threshold.
        /// </summary>
        public int CurrentMilestonePointsNeeded()
        {
            if (nextMilestone == null)
                    return previousMilestone.pointsNeeded;
            else if(nextMilestoneIndex>0)
                return nextMilestone.pointsNeeded - previousMilestone.pointsNeeded;
            else
                return nextMilestone.pointsNeeded;
        }
        /// <summary>
        /// Gives the same ratio as the constructor, 50 / 150 = 0.333, and returns 1 outright once
        /// the track is finished.
        /// </summary>
        public float CurrentMilestonePercentComplete()
        {
            if(nextMilestone == null)
                return 1;
            return ((float)CurrentMilestoneProgress())/ (float)CurrentMilestonePointsNeeded();
        }


    }

    [Serializable]
    public class CollectedGameReward
    {
        public int gameId;
        public int seasonPoints;
        public DateTime gameEndTime;

        /// <summary>
        /// A game that ended at 10:00, checked with a one-hour span at 11:30, gives true. A missing
        /// end time is read as MinValue, which counts as older than any ordinary span.
        /// </summary>
        public bool IsOlderThan(TimeSpan span)
        {
            return gameEndTime.Add(span) < TimeUtil.Now();
        }

        public XElement SerializeToXML()
        {
            XElement voucherElem = new XElement("CollectedGameReward");
            voucherElem.SetAttributeValue("gameId", gameId.ToString());
            voucherElem.SetAttributeValue("seasonPoints", seasonPoints.ToString());
            // Written with the invariant culture, which FromXML also uses to parse it.
            voucherElem.SetAttributeValue("gameEndTime", gameEndTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return voucherElem;
        }

        /// <summary>
        /// There is no catch here, so a malformed number or date throws to the caller. A missing
        /// gameId or seasonPoints becomes -1, and a null element throws.
        /// </summary>
        public static CollectedGameReward FromXML(XElement elem)
        {
            CollectedGameReward voucher = new CollectedGameReward();
            voucher.gameId = elem.Attribute("gameId") == null ? -1 : Int32.Parse(elem.Attribute("gameId").Value);
            voucher.seasonPoints = elem.Attribute("seasonPoints") == null
                ? -1
                : Int32.Parse(elem.Attribute("seasonPoints").Value);
            var ed = elem.Attribute("gameEndTime") == null ? string.Empty : elem.Attribute("gameEndTime").Value;
            voucher.gameEndTime = string.IsNullOrEmpty(ed) ? DateTime.MinValue : Convert.ToDateTime(ed, System.Globalization.CultureInfo.InvariantCulture);
            return voucher;
        }//FromXML()
    };
}
