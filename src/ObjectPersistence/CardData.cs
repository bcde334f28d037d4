/*
 * Models a card as a shard type, a rarity and an id; the player subclass adds a Player record and
 * answers questions about it. PlayerCardData reads its private Player on every query, so it must
 * be built through GeneratePlayerCardData.
 */
using System;

namespace ObjectPersistence
{
	public class CardData
	{
		public ShardData.ShardType type;
		public ShardData.RarityType rarity;
		public int id;

		public CardData ()
		{
		}

		public override string ToString()
		{
			return string.Format("[ShardCardData]: Type={0}, Id={1}, Rarity:{2}", type, id, rarity);
		}

		public static CardData Generate(ShardData.ShardType type, ShardData.RarityType rarity, int id)
		{
			return new CardData
			{
				type = type,
				rarity = rarity,
				id = id
			};
		}
	}

	public class PlayerCardData : CardData
	{
		public PlayerCardData()
		{
			
		}

		/// <summary>
		/// Set only by GeneratePlayerCardData; the parameterless constructor leaves it null.
		/// </summary>
		Player playerData;
		
		public int Year
		{
			get
			{
				return playerData.AllStarGame;
			}
		}
		
		public int TeamId
		{
			get
			{
				return playerData.Team.Id;
			}
		}

		public bool InLeague(string league)
		{
			return (playerData.Team.League.ToString() == league);
		}

		public bool InDivision(string league, string division)
		{
			return InLeague(league) && playerData.Team.Division == division;
		}
		
		/// <summary>
		/// Compares only the division name, so a same-named division in either league matches.
		/// </summary>
		public bool InEitherDivision(string division)
		{
			return (playerData.Team.Division == division);
		}

		/// <summary>
		/// Inactive players are always false. Limited-time (LTO) players also need LTOActive or an
		/// unlock recorded by ShardManager. Every other active player is true.
		/// </summary>
		public bool IsActive()
		{
			if (!playerData.Active)
				return false;

			if (playerData.IsLTO)
			{
				return playerData.LTOActive || ShardManager.Instance.IsPlayerUnlocked(playerData.Id);
			}
			return true;
		}
		
		public static PlayerCardData GeneratePlayerCardData(Player player)
		{
			var newCardData = new PlayerCardData
			{
				type = ShardData.ShardType.Player,
				rarity = player.Rarity,
				id = player.Id,
				playerData = player
			};
			
			return newCardData;
		}
	}
}
