/*
 * Turns a comma-separated reward string for one tournament tier into a list of RewardItem objects
 * and formats them for logging.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using CYVERA.Network;

namespace ObjectPersistence
{
	public class Reward
	{
        public TournamentPlayer.RewardTier rewardTier;
        public List<RewardItem> rewardItems;
        public string rewardString;
        public bool hasBeenAwarded;
        
        public void ProcessRewardItems(string rewardStringValue, TournamentPlayer.RewardTier rewardTierToUse ) {
            rewardItems =  new List<RewardItem>();
            rewardString = rewardStringValue;
            rewardTier = rewardTierToUse;
            List<string> rewardList = rewardString.Split(',').ToList<string>();
            // Indexes start at 1 and follow the order of the string. Each item builds its
            // collected-flag key from its index, so the index is set before ProcessReward runs. A
            // string with no commas gives one item.
            int index = 1;
            foreach (string rewardItemString in rewardList)
            {
                RewardItem rewardItem = new RewardItem();
                rewardItem.rewardIndex = index;
                rewardItem.ProcessReward(rewardItemString);
                rewardItems.Add(rewardItem);
                index++;
            }
        }

        public override string ToString() {
            // Lists each item on its own line under the tier name.
            StringBuilder itemString = new StringBuilder("Items:");
            foreach (RewardItem reward in rewardItems) {
                itemString.AppendFormat("\n --> {0} ", reward.ToString());
            }
            return string.Format("[Reward] \nTier: {0} \n{1}", rewardTier.ToString(), itemString.ToString());
        }
	}
}
