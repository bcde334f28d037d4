/*
 * Keeps the active user's card collection as ShardData records keyed by type and id, plus a list
 * of new-card notifications, behind a lazily created singleton. A record at level 0 holds shards
 * without owning the item. Unlocking spends shards to reach level 1, and upgrading spends shards
 * and the user's coins according to the tunable level tables. Ratings scale base player and
 * equipment stats by the owned level, and ToXml and InitFromXml save and restore both lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ObjectPersistence
{
	public class ShardManager
	{
		public const string SHARDS_ELEMENT = "Shards";

		/// <summary>
		/// Created on first access to Instance and kept afterwards; InitFromXml replaces its
		/// contents but not the instance.
		/// </summary>
		private static ShardManager instance;

		/// <summary>
		/// GetOrCreate adds a record only when none matches, and lookups take the first match.
		/// </summary>
		private List<ShardData> m_shards = new List<ShardData>();
		/// <summary>
		/// Entries use only Type and Id; AddNotification keeps one entry per pair.
		/// </summary>
		private List<ShardData> m_notifications = new List<ShardData>();

		public static ShardManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ShardManager();
				}
				return instance;
			}
		}

		#region Conversions
		/// <summary>
		/// Only Bat, Cleat and Glove map across; every other value gives None, and the method below
		/// is the inverse.
		/// </summary>
		public static ShardData.ShardType EquipmentToShardTypeConversion(EquipmentStore.eEquipmentType type)
		{
			switch (type)
			{
				case EquipmentStore.eEquipmentType.Bat: return ShardData.ShardType.Bat;
				case EquipmentStore.eEquipmentType.Cleat: return ShardData.ShardType.Cleat;
				case EquipmentStore.eEquipmentType.Glove: return ShardData.ShardType.Glove;
				default: return ShardData.ShardType.None;
			}
		}

		public static EquipmentStore.eEquipmentType ShardToEquipmentTypeConversion(ShardData.ShardType type)
		{
			switch (type)
			{
				case ShardData.ShardType.Bat: return EquipmentStore.eEquipmentType.Bat;
				case ShardData.ShardType.Cleat: return EquipmentStore.eEquipmentType.Cleat;
				case ShardData.ShardType.Glove: return EquipmentStore.eEquipmentType.Glove;
				default: return EquipmentStore.eEquipmentType.None;
			}
		}
		#endregion

		#region Cards
		public ShardData GetShardByTypeAndId(ShardData.ShardType type, int id)
		{
			// Linear search; null means nothing of that type and id has been collected.
			return m_shards.Find(shard => shard.Type == type && shard.Id == id);
		}

		public bool IsItemOwned(ShardData.ShardType type, int id)
		{
			ShardData shard = GetShardByTypeAndId(type, id);
			// Owning needs level 1 or more, so a record that only holds shards does not count.
			return shard != null && shard.Level > 0;
		}

		public bool IsItemOwned(ShardData shardData)
		{
			return shardData != null && IsItemOwned(shardData.Type, shardData.Id);
		}

		public bool IsPlayerUnlocked(int id)
		{
			return IsItemOwned(ShardData.ShardType.Player, id);
		}

		/// <summary>
		/// Rarity is used only when creating a record; an existing record keeps its own.
		/// </summary>
		private ShardData GetOrCreate(ShardData.ShardType type, ShardData.RarityType rarity, int id)
		{
			ShardData shard = GetShardByTypeAndId(type, id);
			if (shard == null)
			{
				shard = new ShardData { Type = type, Rarity = rarity, Id = id, Level = 0, Shards = 0 };
				m_shards.Add(shard);
			}
			return shard;
		}

		/// <summary>Owns the item outright (its price was paid elsewhere).</summary>
		public void PurchaseItem(ShardData.ShardType type, ShardData.RarityType rarity, int id)
		{
			ShardData shard = GetOrCreate(type, rarity, id);
			// Never lowers a level and spends no shards, so buying an item that is already owned
			// changes nothing.
			if (shard.Level < 1)
			{
				shard.Level = 1;
			}
		}

		/// <summary>Unlocks a collected item with its shards; false when it has too few or is unlocked already.</summary>
		public bool UnlockItem(ShardData.ShardType type, ShardData.RarityType rarity, int id)
		{
			if (!IsUnlockAvailable(type, id))
			{
				return false;
			}
			ShardData shard = GetShardByTypeAndId(type, id);
			// Spends the shard price of the next level; for example, 12 shards held and 10 needed
			// leaves 2.
			shard.Shards -= ShardsNeededForUpgrade(shard);
			shard.Level = 1;
			return true;
		}

		public bool IsUnlockAvailable(ShardData.ShardType type, int id)
		{
			ShardData shard = GetShardByTypeAndId(type, id);
			// Needs an unowned record, a defined next level for its type and rarity, and enough
			// shards.
			return shard != null && shard.Level == 0 && GetNextCardLevel(shard) != null && shard.Shards >= ShardsNeededForUpgrade(shard);
		}

		/// <summary>Levels an unlocked item up, spending its shards and the level's coins; false when either is short or it is at its top level.</summary>
		public bool UpradeItem(ShardData.ShardType type, int id)
		{
			if (!UpgradeAvailable(type, id))
			{
				return false;
			}
			ShardData shard = GetShardByTypeAndId(type, id);
			TunableCardLevels.CardLevel next = GetNextCardLevel(shard);
			User user = DatabaseManager.ActiveUser;
			// Shards were checked above; a coin shortfall also returns false before anything is
			// spent.
			if (user.Coins < next.cost)
			{
				return false;
			}
			// For example, 25 shards and 600 coins against a level needing 20 shards and 500 coins
			// leaves 5 shards, 100 coins and a level one higher.
			user.Coins -= next.cost;
			shard.Shards -= next.shards;
			shard.Level++;
			return true;
		}

		public bool UpgradeAvailable(ShardData.ShardType type, int id)
		{
			ShardData shard = GetShardByTypeAndId(type, id);
			return shard != null && UpgradeAvailable(type, id, shard.Shards);
		}

		/// <summary>
		/// Compares the given count, not the stored one, against the next level's shard price;
		/// unowned or top-level items give false.
		/// </summary>
		public bool UpgradeAvailable(ShardData.ShardType type, int id, int shards)
		{
			ShardData shard = GetShardByTypeAndId(type, id);
			if (shard == null || shard.Level < 1)
			{
				return false;
			}
			TunableCardLevels.CardLevel next = GetNextCardLevel(shard);
			return next != null && shards >= next.shards;
		}

		public int UpgradeCost(ShardData.ShardType type, int id)
		{
			ShardData shard = GetShardByTypeAndId(type, id);
			TunableCardLevels.CardLevel next = shard == null ? null : GetNextCardLevel(shard);
			// Zero for an uncollected item or one at its top level.
			return next == null ? 0 : next.cost;
		}

		public bool ItemIsMaxLevel(ShardData shardData)
		{
			// An unowned record is never at max level, even when its type has no level table.
			return shardData != null && shardData.Level > 0 && GetNextCardLevel(shardData) == null;
		}

		public bool ItemIsMaxLevel(ShardData.ShardType type, int id)
		{
			return ItemIsMaxLevel(GetShardByTypeAndId(type, id));
		}

		/// <summary>
		/// Player, Uniform and equipment types each have their own table. Any other type gets null,
		/// which makes every next-level lookup null and every shard need 0.
		/// </summary>
		private static TunableCardLevels LevelsFor(ShardData.ShardType type)
		{
			TunableData data = DatabaseManager.TunableDB.TunableData;
			if (type == ShardData.ShardType.Player) return data.PlayerCardLevels;
			if (type == ShardData.ShardType.Uniform) return data.UniformLevels;
			if (ShardData.IsEquipmentType(type)) return data.EquipmentCardLevels;
			return null;
		}

		public TunableCardLevels.CardLevel GetNextCardLevel(ShardData.ShardType type, ShardData.RarityType rarity, int level)
		{
			TunableCardLevels levels = LevelsFor(type);
			return levels == null ? null : levels.GetNextCardLevelData(rarity, level);
		}

		public TunableCardLevels.CardLevel GetNextCardLevel(ShardData shardData)
		{
			return GetNextCardLevel(shardData.Type, shardData.Rarity, shardData.Level);
		}

		public int ShardsNeededForUpgrade(ShardData.ShardType type, ShardData.RarityType rarity, int level)
		{
			TunableCardLevels.CardLevel next = GetNextCardLevel(type, rarity, level);
			return next == null ? 0 : next.shards;
		}

		public int ShardsNeededForUpgrade(ShardData shardData)
		{
			return ShardsNeededForUpgrade(shardData.Type, shardData.Rarity, shardData.Level);
		}

		/// <summary>Takes in a card from a pack: currency and boosts go to the user, shards to their item.</summary>
		public void AddShardsSilent(ShardCardData cardData)
		{
			User user = DatabaseManager.ActiveUser;
			// The shards field carries the amount for every type: coins, bucks, or a consumable
			// count keyed by the card's id.
			switch (cardData.type)
			{
				case ShardData.ShardType.Coins:
					user.SilentCoinIncrease(cardData.shards, false);
					break;
				case ShardData.ShardType.SeltaLor:
					user.SilentBuckIncrease(cardData.shards, false);
					break;
				case ShardData.ShardType.Boost:
					user.AddConsumable(cardData.id, cardData.shards);
					break;
				case ShardData.ShardType.None:
				case ShardData.ShardType.Wildcard:
				case ShardData.ShardType.Equipment:
					break;
				default:
					// Creates an unowned record if needed, so shards build up before the item is
					// unlocked.
					GetOrCreate(cardData.type, cardData.rarity, cardData.id).Shards += cardData.shards;
					break;
			}
		}
		#endregion

		#region Ratings
		private int Level(ShardData.ShardType type, int id, ShardData shardData)
		{
			// A passed record wins over the collection, so callers can rate a record that is not
			// stored here; with neither, the level is 0.
			ShardData shard = shardData ?? GetShardByTypeAndId(type, id);
			return shard == null ? 0 : shard.Level;
		}

		public int GetPlayerPower(int id, ShardData shardData = null)
		{
			Player player = DatabaseManager.PlayerDb.GetPlayer(id);
			// Unknown players rate 0; otherwise the player level table adjusts the base power by
			// rarity and level.
			return player == null ? 0 : DatabaseManager.TunableDB.TunableData.PlayerCardLevels.GetPowerModifier(player.Rarity, Level(ShardData.ShardType.Player, id, shardData), player.Power);
		}

		public int GetPlayerContact(int id, ShardData shardData = null)
		{
			Player player = DatabaseManager.PlayerDb.GetPlayer(id);
			return player == null ? 0 : DatabaseManager.TunableDB.TunableData.PlayerCardLevels.GetContactModifier(player.Rarity, Level(ShardData.ShardType.Player, id, shardData), player.Contact);
		}

		public int GetEquipmentPower(IEquipment equipment)
		{
			// The equipment type is converted to its shard type to find the owned level.
			return equipment == null ? 0 : DatabaseManager.TunableDB.TunableData.EquipmentCardLevels.GetPowerModifier(equipment.Rarity, Level(EquipmentToShardTypeConversion(equipment.Type), equipment.Id, null), equipment.Power);
		}

		public int GetEquipmentContact(IEquipment equipment)
		{
			return equipment == null ? 0 : DatabaseManager.TunableDB.TunableData.EquipmentCardLevels.GetContactModifier(equipment.Rarity, Level(EquipmentToShardTypeConversion(equipment.Type), equipment.Id, null), equipment.Contact);
		}
		#endregion

		#region New card notifications
		public void AddNotification(ShardData.ShardType type, int id)
		{
			if (!NotificationExists(type, id))
			{
				m_notifications.Add(new ShardData { Type = type, Id = id });
			}
		}

		public bool NotificationExists(ShardData.ShardType type, int id)
		{
			return m_notifications.Any(n => n.Type == type && n.Id == id);
		}

		public int NotificationCount(ShardData.ShardType type)
		{
			return m_notifications.Count(n => n.Type == type);
		}

		public void ClearNotifications(ShardData.ShardType type)
		{
			m_notifications.RemoveAll(n => n.Type == type);
		}
		#endregion

		#region Save
		public XElement ToXml()
		{
			// Shard records are direct children beside one Notifications child, whose entries are
			// named after their type and carry the id.
			return new XElement(SHARDS_ELEMENT,
				m_shards.Select(shard => shard.ToXml()),
				new XElement("Notifications", m_notifications.Select(n => new XElement(n.Type.ToString(), new XAttribute("id", n.Id)))));
		}

		public void InitFromXml(XElement element)
		{
			// Clearing first means a null element leaves an empty collection, not the previous
			// one.
			m_shards = new List<ShardData>();
			m_notifications = new List<ShardData>();
			if (element == null)
			{
				return;
			}
			// Every child except Notifications is read as a shard record, matching the layout
			// ToXml writes.
			m_shards = element.Elements().Where(e => e.Name != "Notifications").Select(ShardData.CreateFromXmlData).ToList();
			if (element.Element("Notifications") != null)
			{
				// Element names go back through ParseType, and a missing id attribute throws.
				m_notifications = element.Element("Notifications").Elements().Select(e => new ShardData { Type = ShardData.ParseType(e.Name.ToString()), Id = int.Parse(e.Attribute("id").Value) }).ToList();
			}
		}
		#endregion
	}
}
