/*
 * A Unity component that keeps one shared list of Reward objects, filled from reward strings whose
 * list position gives the tier, and exposes it through a static instance set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using ObjectPersistence;

public class RewardDB : MonoBehaviour {
    static RewardDB instance;
    public static RewardDB Instance {
        get {
            return instance;
        }
     }

    public List<Reward> rewards;
	// Use this for initialization
	void Awake () {
        // Instance stays null until Awake runs; if several components awaken, the last one wins.
        instance = this;
        rewards = new List<Reward>();
	}

    public void AddRewards(List<string> rewardsString)
    {
        Debug.Log("RewardDB AddRewards called, rewardsString.Count: " + rewardsString.Count);
        // Position i becomes tier value i, so the strings must arrive in tier order.
        for (int i = 0; i < rewardsString.Count; i++) {
            string rewardStringValue = rewardsString[i];
            AddReward(rewardStringValue, (CYVERA.Network.TournamentPlayer.RewardTier)i);
        }
    }

    public void AddReward(string rewardString, CYVERA.Network.TournamentPlayer.RewardTier rewardTier)
    {
        Reward reward = new Reward();
        reward.ProcessRewardItems(rewardString, rewardTier);
        // Adds to the static instance's list, not necessarily this component's.
        instance.rewards.Add(reward);
    }

    /// <summary>
    /// Only sets each reward's flag; the collected state of individual items is kept separately.
    /// </summary>
    public void AwardRewards() {
        foreach (Reward reward in instance.rewards) {
            reward.hasBeenAwarded = true; 
        }
    }

    /// <summary>
    /// Indexes by list position, so it returns the matching tier only when rewards were added to an
    /// empty list in tier order; an index past the end throws.
    /// </summary>
    public Reward GetRewardForTier(int tier) {
        return rewards[tier];

    }
}
