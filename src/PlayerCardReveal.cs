/*
 * Fills a player's reveal card with the name, rarity, level progress, power and contact, both on
 * the main PlayerButtonCard and on each card in revealGroupStack. UpdateStats calls SetPlayerData
 * again with isUpdate true, so level info is recomputed including the shards from the incoming
 * card.
 */
using DG.Tweening;
using UnityEngine;

using ObjectPersistence;
using ContentManagementSystem;

public class PlayerCardReveal : UpgradeableCardReveal, ICardReveal
{

	[Header("PlayerObjects")]
	[SerializeField]
	private PlayerButtonCard playerCard;

	private Player currentPlayer;

	public void SetPlayerData(Player player, bool isUpdate = false, bool shouldAnimate = false)
	{
		currentPlayer = player;
		ShardData shardData = ShardManager.Instance.GetShardByTypeAndId(ShardData.ShardType.Player, player.Id);
		playerCard.SetPlayerData(player);
        if (revealGroupStack != null && revealGroupStack.Length > 0)
        {
            for (int i = 0; i < revealGroupStack.Length; ++i)
            {
                revealGroupStack[i].GetComponent<PlayerButtonCard>().SetPlayerData(player);
            }
        }

		// Classic players are titled by name only. Others get their year in parentheses.
		if (player.IsClassic)
		{
			SetTitle(player.Name);
		}
		else
		{
			SetTitle(string.Format("{0} ({1})", player.Name, player.YearString));
		}

		SetRarity(player.Rarity);
		if (!isUpdate)
		{
			SetLevelInfo(shardData, ShardData.ShardType.Player, player.Rarity, isUpdate);
		}
		else
		{
			// The old level is the owned level, or 0 when nothing is owned. The new value is the
			// owned shards plus the incoming ones, for example 4 plus 6 gives 10.
			int oldLevel = shardData == null ? 0 : shardData.Level;
			int newLevel = shardData == null ? incomingCardData.shards : shardData.Shards + incomingCardData.shards;
			SetLevelInfo(oldLevel, newLevel, player.Id, ShardData.ShardType.Player, player.Rarity, shouldAnimate);
		}

		// These overloads are called with the player id only, with no shard record.
		SetPower(ShardManager.Instance.GetPlayerPower(player.Id));
		SetContact(ShardManager.Instance.GetPlayerContact(player.Id));
	}

	public void UpdateStats(bool animate)
	{
		SetPlayerData(currentPlayer, true, animate);
	}
}
