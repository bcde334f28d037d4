/*
 * An ItemCard for a player. It fills the frame, power, contact and level info from the player's
 * shard record, then the portrait, team logo and name. SetEmpty shows an empty slot with a
 * circle-plus marker instead. A click raises OnButtonClick with the stored player, which may have
 * been set by SetPlaceholderData without any visuals.
 */
using System;
using UnityEngine;

using ObjectPersistence;
using ContentManagementSystem;

public class PlayerButtonCard : ItemCard
{
	[Header("Player Info")]
	[SerializeField]
	private UITexture playerTexture;
	[SerializeField]
	private UILabel playerNameLabel;
	[SerializeField]
	private UISprite teamLogo;
	[SerializeField]
	private UISprite teamLogoShadow;

	private Player player;

	public event Action<Player> OnButtonClick;

	public void SetPlayerData(Player playerData)
	{
		// Passes on whatever the lookup returns. SetLevelInfo treats a null record as a locked
		// card.
		ShardData shardData = ShardManager.Instance.GetShardByTypeAndId(ShardData.ShardType.Player, playerData.Id);
		SetPlayerData(playerData, shardData);
	}

	public void SetPlayerData(Player playerData, ShardData shardData)
	{
		player = playerData;
		SetFrame(player.Rarity);
		SetPower(ShardManager.Instance.GetPlayerPower(player.Id, shardData));
		SetContact(ShardManager.Instance.GetPlayerContact(player.Id, shardData));
		SetLevelInfo(shardData, ShardData.ShardType.Player, playerData.Rarity);

		// Only the active user's current player, while that user is using an alternate team, gets
		// the alternate team's portrait and logo.
		if (playerData.Id == DatabaseManager.ActiveUser.PlayerUsed && DatabaseManager.ActiveUser.IsUsingAltTeam())
		{
			Team team = DatabaseManager.PlayerDb.TeamStore.GetTeamById(DatabaseManager.ActiveUser.AltTeam);
			playerTexture.mainTexture = TextureLibrary.GetPlayerCardTexture(playerData.Id, team.Id) as Texture2D;
			teamLogo.spriteName = team.GetSpriteName();
			teamLogoShadow.spriteName = team.GetSpriteName();
		}
		else
		{
			playerTexture.mainTexture = TextureLibrary.GetPlayerCardTexture(player.Id) as Texture2D;
			teamLogo.spriteName = player.Team.GetSpriteName();
			teamLogoShadow.spriteName = player.Team.GetSpriteName();
		}

		playerNameLabel.text = player.LastName.ToUpper();

		// Populated cards hide the plus marker. SetEmpty shows it.
		if (circlePlus != null)
		{
			NGUITools.SetActive(circlePlus, false);
		}
	}

	// this is for when you need the player data, but don't actually have a card assigned to it
	public void SetPlaceholderData(Player playerData)
	{
		player = playerData;
	}

	public void SetEmpty()
	{
		SetFrame(ShardData.RarityType.Common);
		// Loads the "empty_player" texture from a Resources folder.
		playerTexture.mainTexture = (Texture)Resources.Load("empty_player");
		teamLogo.spriteName = string.Empty;
		teamLogoShadow.spriteName = string.Empty;
		playerNameLabel.text = string.Empty;

		SetPower(0);
		SetContact(0);

		ShowZeroLevel();

		if (circlePlus != null)
		{
			NGUITools.SetActive(circlePlus, true);
		}
	}

	/// <summary>
	/// Raises the event with the stored player, or with null if no player data was ever set.
	/// </summary>
	public override void FireButtonClick()
	{
		if (OnButtonClick != null)
		{
			OnButtonClick(player);
		}
	}
}
