/*
 * Tracks one player's state in one season: points earned, premium purchases, and one
 * SeasonEarnedMilestone per reached milestone index whose free and premium rewards move from
 * Locked to Unlocked to Collected. AddMilestoneIfNotExist records a reached milestone,
 * UnlockPremium and UnlockPremiumPlus open premium rewards already recorded, and the TryCollect
 * methods mark rewards as taken. The state is written to and read back from XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ObjectPersistence
{
    [Serializable]
    public class SeasonProgress
    {
        public int seasonId;
        public int totalProgress;
        public bool premiumPurchased;
        public bool premiumPlusPurchased;

        /// <summary>
        /// Entries are keyed by milestoneIndex, a position in the Season's sorted rewardPath, and
        /// kept in the order they were added.
        /// </summary>
        public List<SeasonEarnedMilestone> earnedMilestones = new List<SeasonEarnedMilestone>();

        /// <summary>
        /// FromXML uses this and fills the fields afterwards.
        /// </summary>
        public SeasonProgress()
        {
        }

        public SeasonProgress(int seasonId)
        {
            this.seasonId = seasonId;
            this.totalProgress = 0;
            this.premiumPurchased = false;
            this.premiumPlusPurchased = false;
        }

        /// <summary>
        /// The most recently added entry, which is the highest index only if milestones were added
        /// in order; null when none are recorded.
        /// </summary>
        public SeasonEarnedMilestone LastEarnedMilestone()
        {
            return earnedMilestones.Count > 0 ? earnedMilestones[earnedMilestones.Count - 1] : null;
        }

        /// <summary>
        /// Adds the amount as given, with no bound or sign check; no milestone is recorded here, so
        /// AddMilestoneIfNotExist has to be called separately.
        /// </summary>
        public void AddProgress(int pointTotal)
        {
            totalProgress += pointTotal;
        }

        /// <summary>
        /// The flag makes later AddMilestoneIfNotExist calls create premium rewards already
        /// Unlocked, while UnlockAllPremiumRewards covers milestones recorded before the purchase.
        /// </summary>
        public void UnlockPremium()
        {
            premiumPurchased = true;
            UnlockAllPremiumRewards();
        }

        /// <summary>
        /// Also sets premiumPurchased, so it opens the same premium rewards as UnlockPremium.
        /// </summary>
        public void UnlockPremiumPlus()
        {
            premiumPurchased = true;
            premiumPlusPurchased = true;
            UnlockAllPremiumRewards();
        }

        /// <summary>
        /// Locked premium rewards do not count, so without a purchase only free rewards can make
        /// this true.
        /// </summary>
        public bool HasUncollectedRewards()
        {
            foreach (var milestone in earnedMilestones)
            {
                if (milestone.premiumRewardStatus == SeasonEarnedMilestone.RewardStatus.Unlocked ||
                    milestone.freeRewardStatus == SeasonEarnedMilestone.RewardStatus.Unlocked)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only Locked becomes Unlocked; Collected rewards keep their status.
        /// </summary>
        void UnlockAllPremiumRewards()
        {
            foreach (var milestone in earnedMilestones)
            {
                if (milestone.premiumRewardStatus == SeasonEarnedMilestone.RewardStatus.Locked)
                {
                    milestone.premiumRewardStatus = SeasonEarnedMilestone.RewardStatus.Unlocked;
                }
            }
        }
        
        /// <summary>
        /// Succeeds only from Unlocked, so a second call for the same index, an unrecorded index or
        /// a still locked premium reward returns false and changes nothing.
        /// </summary>
        public bool TryCollectPremiumReward(int milestoneIndex)
        {
            var milestone = GetMileStoneByIndex(milestoneIndex);
            if (milestone == null || milestone.premiumRewardStatus != SeasonEarnedMilestone.RewardStatus.Unlocked)
            {
                return false;
            }

            milestone.premiumRewardStatus = SeasonEarnedMilestone.RewardStatus.Collected;
            return true;
        }
        
        public bool TryCollectFreeReward(int milestoneIndex)
        {
            var milestone = GetMileStoneByIndex(milestoneIndex);
            if (milestone == null || milestone.freeRewardStatus != SeasonEarnedMilestone.RewardStatus.Unlocked)
            {
                return false;
            }
            milestone.freeRewardStatus = SeasonEarnedMilestone.RewardStatus.Collected;
            return true;
        }
        
        /// <summary>
        /// Matches milestoneIndex, not list position; if an index appeared twice the first entry
        /// would win.
        /// </summary>
        public SeasonEarnedMilestone GetMileStoneByIndex(int index) 
        {
            return earnedMilestones.FirstOrDefault(milestone => milestone.milestoneIndex == index);
        }
        
        /// <summary>
        /// Does nothing when the index is already recorded, so repeated calls for milestones
        /// already reached keep their statuses.
        /// </summary>
        public void AddMilestoneIfNotExist(int index)
        {
            var milestone = GetMileStoneByIndex(index);
            if (milestone == null)
            {
                milestone = new SeasonEarnedMilestone();
                milestone.milestoneIndex = index;
                milestone.freeRewardStatus = SeasonEarnedMilestone.RewardStatus.Unlocked;
                milestone.premiumRewardStatus = premiumPurchased
                    ? SeasonEarnedMilestone.RewardStatus.Unlocked
                    : SeasonEarnedMilestone.RewardStatus.Locked;
                earnedMilestones.Add(milestone);
            }//if
        }//AddMilestoneIfNotExist()

        public XElement SerializeToXML()
        {
            var seasonElem = new XElement("Season");
            seasonElem.SetAttributeValue("id", seasonId.ToString());
            seasonElem.SetAttributeValue("totalProgress", totalProgress.ToString());
            seasonElem.SetAttributeValue("premiumPurchased", premiumPurchased.ToString());
            seasonElem.SetAttributeValue("premiumPlusPurchased", premiumPlusPurchased.ToString());
            //milestone elems
            foreach (var milestone in earnedMilestones)
            {
                seasonElem.Add(milestone.SerializeToXML());
            }

            return seasonElem;
        }

        /// <summary>
        /// A missing id gives -1 and a missing totalProgress 0; each flag is true only for the
        /// exact text True, which is what bool.ToString writes in SerializeToXML. Number and enum
        /// parsing are not caught, so bad values throw to the caller.
        /// </summary>
        public static SeasonProgress FromXML(XElement elem)
        {
            var sp = new SeasonProgress();
            sp.seasonId = elem.Attribute("id") == null ? -1 : Int32.Parse(elem.Attribute("id").Value);
            sp.totalProgress = elem.Attribute("totalProgress") == null ? 0 : Int32.Parse(elem.Attribute("totalProgress").Value);
            sp.premiumPurchased = elem.Attribute("premiumPurchased") != null && elem.Attribute("premiumPurchased").Value == "True";
            sp.premiumPlusPurchased = elem.Attribute("premiumPlusPurchased") != null && elem.Attribute("premiumPlusPurchased").Value == "True";

            if (elem.Elements("Milestone") != null)
            {
                sp.earnedMilestones = elem.Elements("Milestone").Select(SeasonEarnedMilestone.FromXML).ToList();
            }
            else
            {
                sp.earnedMilestones = new List<SeasonEarnedMilestone>();
            }

            return sp;
        } //FromXML()
    }

    [Serializable]
    public class SeasonEarnedMilestone
    {
        public enum RewardStatus
        {
            Locked,
            Unlocked,
            Collected
        };

        public int milestoneIndex;
        public RewardStatus freeRewardStatus;
        public RewardStatus premiumRewardStatus;

        public XElement SerializeToXML()
        {
            var milestoneElem = new XElement("Milestone");
            milestoneElem.SetAttributeValue("index", milestoneIndex.ToString());
            milestoneElem.SetAttributeValue("freeReward", freeRewardStatus.ToString());
            milestoneElem.SetAttributeValue("premiumReward", premiumRewardStatus.ToString());
            return milestoneElem;
        }

        /// <summary>
        /// Missing statuses default to Locked and a missing index to -1; Enum.Parse throws on a
        /// name that is not a RewardStatus.
        /// </summary>
        public static SeasonEarnedMilestone FromXML(XElement elem)
        {
            var milestone = new SeasonEarnedMilestone();
            milestone.milestoneIndex = elem.Attribute("index") == null ? -1 : Int32.Parse(elem.Attribute("index").Value);
            milestone.freeRewardStatus = elem.Attribute("freeReward") == null ? RewardStatus.Locked : 
                (RewardStatus) Enum.Parse(typeof(RewardStatus), elem.Attribute("freeReward").Value);
            milestone.premiumRewardStatus = elem.Attribute("premiumReward") == null ? RewardStatus.Locked : 
                (RewardStatus) Enum.Parse(typeof(RewardStatus), elem.Attribute("premiumReward").Value);

            return milestone;
        }//FromXML()
    }//class SeasonEarnedMilestone
}
