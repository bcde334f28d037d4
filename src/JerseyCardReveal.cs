/*
 * Fills a uniform's reveal card with its title, rarity and jersey visuals, both on the main card
 * and on each card in revealGroupStack, then sets level info through the inherited reveal methods.
 * UpdateStats calls SetUniformData again with isUpdate true, so the main jersey is left as it is
 * and the level display is recomputed including the incoming card's shards.
 */
using DG.Tweening;
using UnityEngine;

using ObjectPersistence;
using ContentManagementSystem;

public class JerseyCardReveal : UpgradeableCardReveal, ICardReveal
{

	[Header("Jersey Specific Items")]
	[SerializeField]
	private JerseyItemCard jerseyCard;

	private UniformData currentUniform;

	public void SetUniformData(UniformData uniform, bool isUpdate = false, bool shouldAnimate = false)
	{
		currentUniform = uniform;
		ShardData shardData = ShardManager.Instance.GetShardByTypeAndId(ShardData.ShardType.Uniform, uniform.id);
		// A team uniform's title is built from the team name found by the uniform's teamId.
		if (uniform.IsTeamUniform)
		{
            Team team = DatabaseManager.PlayerDb.TeamStore.GetTeamById(uniform.teamId);
            SetTitle(string.Format("{0} {1} Uniform", team.Name, uniform.SpacedName ));
		}
		else
		{
			SetTitle(uniform.name);
		}

		SetRarity(uniform.rarity);

		// The main jersey visual is set only on the first call, not on updates.
		if (!isUpdate)
		{
			jerseyCard.SetJerseyData(uniform);
		}

        if (revealGroupStack != null && revealGroupStack.Length > 0)
        {
            for (int i = 0; i < revealGroupStack.Length; ++i)
            {
                revealGroupStack[i].GetComponent<JerseyItemCard>().SetJerseyData(uniform);
            }
        }

		if (!isUpdate)
		{
			SetLevelInfo(shardData, ShardData.ShardType.Uniform, uniform.rarity, isUpdate);
		}
		else
		{
			// In the update path the old value is always 0 here. The new value is the owned shards
			// plus the incoming ones, for example 8 owned and 5 incoming gives 13, or just the
			// incoming count when nothing is owned.
			int oldLevel = 0;
			int newLevel = shardData == null ? incomingCardData.shards : shardData.Shards + incomingCardData.shards;
			SetLevelInfo(oldLevel, newLevel, uniform.id, ShardData.ShardType.Uniform, uniform.rarity, shouldAnimate);
		}
	}

	public void UpdateStats(bool animate)
	{
		SetUniformData(currentUniform, true, animate);
	}
}
