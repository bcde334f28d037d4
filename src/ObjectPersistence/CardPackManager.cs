/*
 * Holds the card pack configuration and market stock, and deals packs. Init parses the
 * configuration XML into pack definitions, market packs, cards and bundles, upgrade modifiers, and
 * drip and video timings; victory packs and tournament rewards come in through the Add methods.
 * GenerateAllAvailableCards builds the pool that pack specs are matched against, so it must run
 * before packs are dealt. Dealt packs stay in an unopened list that is saved and restored as XML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectPersistence
{
	public class CardPackManager
	{
		public const string UNOPENED_PACKS_ELEMENT = "UnopenedPacks";
		private const float DEFAULT_UPGRADE_MODIFIER = 0.5f;

		/// <summary>
		/// Created on first use of Instance.
		/// </summary>
		private static CardPackManager instance;

		private List<PackData> m_packConfigs = new List<PackData>();
		/// <summary>
		/// Pack types with no entry here use DEFAULT_UPGRADE_MODIFIER.
		/// </summary>
		private Dictionary<PackData.PackType, float> m_upgradeModifiers = new Dictionary<PackData.PackType, float>();
		private List<MarketPack> m_marketPacks = new List<MarketPack>();
		private List<MarketCard> m_marketCards = new List<MarketCard>();
		private List<MarketBundle> m_marketBundles = new List<MarketBundle>();
		private List<VictoryPackWeight> m_victoryPacks = new List<VictoryPackWeight>();
		private List<TournamentRewardList> m_tournamentRewards = new List<TournamentRewardList>();
		private List<CardData> m_availableCards = new List<CardData>();
		/// <summary>
		/// Packs dealt by GeneratePack that have not yet been cleared.
		/// </summary>
		private List<ShardCardPack> m_unopenedPacks = new List<ShardCardPack>();

		public static CardPackManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new CardPackManager();
				}
				return instance;
			}
		}

		/// <summary>
		/// These defaults match the values Init falls back to when the XML leaves an attribute out.
		/// </summary>
		public CardPackManager()
		{
			DripRewardPackType = PackData.PackType.Drip;
			DripRewardTimeSpan = TimeSpan.FromHours(4);
			MaxVideoTimeReductions = 3;
			VideoReductionTime = 30;
			VideoReductionWaitTime = TimeSpan.FromHours(1);
		}

		public PackData.PackType DripRewardPackType { get; private set; }
		public TimeSpan DripRewardTimeSpan { get; private set; }
		public int MaxVideoTimeReductions { get; private set; }
		public int VideoReductionTime { get; private set; }
		public TimeSpan VideoReductionWaitTime { get; private set; }
		public List<MarketPack> MarketPacks { get { return m_marketPacks; } }
		public List<MarketCard> MarketCards { get { return m_marketCards; } }
		public List<MarketBundle> MarketBundles { get { return m_marketBundles; } }

		#region Configuration
		public void Init(string cardPacksXml)
		{
			XElement root = XDocument.Parse(cardPacksXml).Root;
			DripRewardPackType = root.Attribute("dripPackType") == null ? PackData.PackType.Drip : PackData.ParsePackLevel(root.Attribute("dripPackType").Value);
			DripRewardTimeSpan = TimeSpan.FromHours(Number(root, "dripHours", 4));
			MaxVideoTimeReductions = (int)Number(root, "maxVideoReductions", 3);
			VideoReductionTime = (int)Number(root, "videoReductionMinutes", 30);
			VideoReductionWaitTime = TimeSpan.FromMinutes(Number(root, "videoReductionWaitMinutes", 60));
			// Each list is replaced, not merged, so market items added before Init are dropped;
			// victory packs and tournament rewards are kept.
			m_packConfigs = root.Elements("Pack").Select(PackData.ParseFromXml).ToList();
			m_marketPacks = root.Elements("MarketPack").Select(MarketPack.ParseFromXml).ToList();
			m_marketCards = root.Elements("MarketCard").Select(MarketCard.ParseFromXml).ToList();
			m_marketBundles = root.Elements("MarketBundle").Select(MarketBundle.ParseFromXml).ToList();
			// Two Upgrade elements with the same pack type make ToDictionary throw.
			m_upgradeModifiers = root.Elements("Upgrade").ToDictionary(e => PackData.ParsePackLevel(e.Attribute("packType").Value), e => Number(e, "modifier", DEFAULT_UPGRADE_MODIFIER));
		}

		private static float Number(XElement element, string name, float defaultValue)
		{
			// Parsed with the invariant culture so "0.5" reads the same on every device locale;
			// text that is not a number throws.
			return element.Attribute(name) == null ? defaultValue : float.Parse(element.Attribute(name).Value, CultureInfo.InvariantCulture);
		}

		public PackData GetPackConfigByType(PackData.PackType packType, string packName)
		{
			// Custom packs are found by name; every other type takes the first config of that
			// level and ignores the name.
			if (packType == PackData.PackType.Custom)
			{
				return GetPackConfigByName(packName);
			}
			return m_packConfigs.FirstOrDefault(pack => pack.level == packType);
		}

		public PackData GetPackConfigByName(string packName)
		{
			// A name matches either the serialized name or the display name of a config.
			return m_packConfigs.FirstOrDefault(pack => pack.SerializedName == packName || pack.PackName == packName);
		}

		public bool PackExists(MarketPack pack)
		{
			return GetPackConfigByType(pack.packType, pack.name) != null;
		}

		public float GetPackUpgradeModifier(PackData.PackType packType)
		{
			float modifier;
			return m_upgradeModifiers.TryGetValue(packType, out modifier) ? modifier : DEFAULT_UPGRADE_MODIFIER;
		}

		public void AddLimitedEditionPack(MarketPack pack)
		{
			// Replaces any market pack with the same name, so adding an edition again does not
			// list it twice.
			m_marketPacks.RemoveAll(p => p.name == pack.name);
			m_marketPacks.Add(pack);
		}

		public void AddPackSale(string packName, SaleData sale)
		{
			MarketPack pack = m_marketPacks.FirstOrDefault(p => p.name == packName);
			// An unknown pack name or a null sale is ignored.
			if (pack != null && sale != null)
			{
				pack.AddSale(sale);
			}
		}

		public void AddMarketCard(MarketCard card)
		{
			m_marketCards.Add(card);
		}

		public void AddMarketBundle(MarketBundle bundle)
		{
			m_marketBundles.Add(bundle);
		}

		public void AddVictoryPack(VictoryPackWeight packWeight)
		{
			m_victoryPacks.Add(packWeight);
		}

		/// <summary>A multiplayer win's pack, drawn by the weights of the victory packs active now.</summary>
		public PackData GetVictoryPack()
		{
			// Inactive and zero-weight entries can never be picked.
			List<VictoryPackWeight> active = m_victoryPacks.Where(v => v.IsActive && v.weight > 0).ToList();
			if (active.Count == 0)
			{
				// With no entry active, the Bronze config is the fallback.
				return GetPackConfigByType(PackData.PackType.Bronze, string.Empty);
			}
			// Weighted pick: for weights 1 and 3 the roll falls between 0 and 4. A roll of 2.5
			// becomes 1.5 after the first entry and -1.5 after the second, so the second entry
			// wins.
			float roll = UnityEngine.Random.Range(0f, active.Sum(v => v.weight));
			foreach (VictoryPackWeight weight in active)
			{
				roll -= weight.weight;
				if (roll <= 0)
				{
					return GetPackConfigByType(weight.packType, weight.packName);
				}
			}
			// Reached only if rounding leaves the roll above zero after all weights are
			// subtracted.
			return GetPackConfigByType(active[active.Count - 1].packType, active[active.Count - 1].packName);
		}

		public void AddTournamentRewardList(TournamentRewardList rewardList)
		{
			m_tournamentRewards.Add(rewardList);
		}

		/// <summary>The reward of a tier in the tournament that started on the date: the list dated for it, else the default list.</summary>
		public TournamentReward GetTournamentReward(DateTime tournamentStart, CYVERA.Network.TournamentPlayer.RewardTier tier)
		{
			// A dated list active on the start date wins over the default; if neither exists, the
			// reward is null.
			TournamentRewardList list = m_tournamentRewards.FirstOrDefault(l => !l.IsDefault && l.ActiveForDate(tournamentStart)) ?? m_tournamentRewards.FirstOrDefault(l => l.IsDefault);
			return list == null ? null : list.GetRewardForTier(tier);
		}

		public PackData GetTournamentPackReward(TournamentReward reward)
		{
			return reward == null ? null : GetPackConfigByType(reward.PackType, reward.PackName);
		}
		#endregion

		#region Generating cards
		/// <summary>The cards packs can hold: the players, equipment, uniforms and boosts the databases know.</summary>
		public void GenerateAllAvailableCards()
		{
			m_availableCards = new List<CardData>();
			// PlayerCardData results are cast to the base type so every kind of card shares one
			// pool.
			m_availableCards.AddRange(DatabaseManager.PlayerDb.GetPlayers().Select(PlayerCardData.GeneratePlayerCardData).Cast<CardData>());
			foreach (EquipmentStore.eEquipmentType type in new[] { EquipmentStore.eEquipmentType.Bat, EquipmentStore.eEquipmentType.Cleat, EquipmentStore.eEquipmentType.Glove })
			{
				m_availableCards.AddRange(DatabaseManager.EquipmentDb.GetAllEquipmentByType(type).Select(e => CardData.Generate(ShardManager.EquipmentToShardTypeConversion(type), e.Rarity, e.Id)));
			}
			if (UniformDataManager.Instance.GetAllUniforms() != null)
			{
				// Uniforms with negative ids are left out.
				m_availableCards.AddRange(UniformDataManager.Instance.GetAllUniforms().Where(u => u.id >= 0).Select(u => CardData.Generate(ShardData.ShardType.Uniform, u.rarity, u.id)));
			}
			// All boosts enter as Common; Matches ignores rarity for them.
			m_availableCards.AddRange(DatabaseManager.ConsumableDb.GetPassives().Concat(DatabaseManager.ConsumableDb.GetActives()).Select(c => CardData.Generate(ShardData.ShardType.Boost, ShardData.RarityType.Common, c.Id)));
		}

		/// <summary>Deals a pack: its guaranteed cards, then cards drawn by the odds; kept unopened until the opening is saved.</summary>
		public ShardCardPack GeneratePack(PackData packData)
		{
			ShardCardPack cardPack = ShardCardPack.CreateNewPack(packData.SerializedName);
			// Counts are reset so each spec's limit applies per pack.
			packData.ResetCardCounts();
			foreach (PackCardData card in packData.cardData.Where(c => c.guaranteed > 0))
			{
				for (int i = 0; i < card.guaranteed; i++)
				{
					AddCard(cardPack, card);
				}
			}
			foreach (GuaranteedCardBlock block in packData.guaranteedBlocks)
			{
				for (int i = 0; i < block.count; i++)
				{
					AddCard(cardPack, block.SelectCard());
				}
			}
			// Drawn cards fill what is left: a total of 5 with 2 guaranteed cards and a block of 1
			// leaves 2 draws. When the guaranteed cards reach or pass the total, nothing is drawn.
			int dealt = packData.cardData.Sum(c => c.guaranteed) + packData.guaranteedBlocks.Sum(b => b.count);
			AddDrawnCards(cardPack, packData, packData.totalNumber - dealt);
			m_unopenedPacks.Add(cardPack);
			return cardPack;
		}

		public ShardCardPack GenerateExtraCards(PackData packData, int numCards, bool upgraded)
		{
			// This pack is not added to the unopened list, and counts are not reset, so limits
			// still include cards dealt since the last GeneratePack.
			ShardCardPack cardPack = ShardCardPack.CreateNewPack(packData.SerializedName);
			cardPack.upgraded = upgraded;
			AddDrawnCards(cardPack, packData, numCards);
			return cardPack;
		}

		private void AddDrawnCards(ShardCardPack cardPack, PackData packData, int numCards)
		{
			for (int i = 0; i < numCards; i++)
			{
				// Rebuilt on each draw because a spec that reaches its limit drops out; a negative
				// limit means no limit.
				List<PackCardData> candidates = packData.cardData.Where(c => c.odds > 0 && (c.limit < 0 || c.count < c.limit)).ToList();
				if (candidates.Count == 0)
				{
					// Stops early, leaving the pack short, once every spec is used up.
					return;
				}
				float roll = UnityEngine.Random.Range(0f, candidates.Sum(c => c.odds));
				// Starts at the last candidate so a roll left above zero by rounding still draws a
				// card.
				PackCardData drawn = candidates[candidates.Count - 1];
				foreach (PackCardData card in candidates)
				{
					roll -= card.odds;
					if (roll <= 0)
					{
						drawn = card;
						break;
					}
				}
				AddCard(cardPack, drawn);
			}
		}

		private void AddCard(ShardCardPack cardPack, PackCardData spec)
		{
			// The count rises before the pool is searched, so a spec with no matching card still
			// uses up a place in its limit and adds nothing to the pack.
			spec.count++;
			if (spec.type == ShardData.ShardType.Coins || spec.type == ShardData.ShardType.SeltaLor)
			{
				// Coin and currency cards carry no item, so id is -1. The amount runs from
				// rangeMin to rangeMax inclusive; the +1 is needed because the integer
				// Random.Range excludes its upper bound.
				cardPack.AddShardCardData(new ShardCardData { type = spec.type, rarity = spec.rarity, id = -1, shards = UnityEngine.Random.Range(spec.rangeMin, spec.rangeMax + 1) });
				return;
			}
			List<CardData> matches = m_availableCards.Where(card => Matches(spec, card)).ToList();
			if (matches.Count == 0)
			{
				return;
			}
			CardData chosen = matches[UnityEngine.Random.Range(0, matches.Count)];
			// With max above zero, shards run from max(1, min) to max: min 2 and max 5 gives 2 to
			// 5. With max at zero or below, the value is min, raised to 1 when min is 0 or less.
			int shards = spec.max > 0 ? UnityEngine.Random.Range(Math.Max(1, spec.min), spec.max + 1) : Math.Max(1, spec.min);
			cardPack.AddShardCardData(new ShardCardData { type = chosen.type, rarity = chosen.rarity, id = chosen.id, shards = shards });
		}

		private static bool Matches(PackCardData spec, CardData card)
		{
			// An Equipment spec accepts any equipment type; every other spec needs the exact type.
			bool typeMatches = spec.type == ShardData.ShardType.Equipment ? ShardData.IsEquipmentType(card.type) : card.type == spec.type;
			// Boosts match whatever rarity the spec asks for.
			if (!typeMatches || (card.type != ShardData.ShardType.Boost && card.rarity != spec.rarity))
			{
				return false;
			}
			// A non-negative id pins one item; options, when set, restrict the allowed ids.
			if ((spec.id >= 0 && card.id != spec.id) || (spec.options != null && !spec.options.Contains(card.id)))
			{
				return false;
			}
			bool owned = ShardManager.Instance.IsItemOwned(card.type, card.id);
			if ((spec.unowned && owned) || (spec.mustBeOwned && !owned))
			{
				return false;
			}
			PlayerCardData player = card as PlayerCardData;
			if (player != null)
			{
				// Inactive players never match; for team and year, a negative value means no
				// filter.
				if (!player.IsActive() || (spec.team >= 0 && player.TeamId != spec.team) || (spec.year >= 0 && player.Year != spec.year))
				{
					return false;
				}
				// A division spec checks league and division together; otherwise a league, if
				// given, is checked on its own.
				if (!string.IsNullOrEmpty(spec.division) ? !player.InDivision(spec.league, spec.division) : (!string.IsNullOrEmpty(spec.league) && !player.InLeague(spec.league)))
				{
					return false;
				}
			}
			return true;
		}
		#endregion

		#region Unopened packs
		public void ClearUnopenedPack(ShardCardPack cardPack)
		{
			// Packs are matched by Id, so a parsed copy of a pack clears the original.
			m_unopenedPacks.RemoveAll(pack => pack.Id == cardPack.Id);
		}

		public void ClearAllUnopenedPacks()
		{
			m_unopenedPacks.Clear();
		}

		public XElement UnopenedPacksToXml()
		{
			return new XElement(UNOPENED_PACKS_ELEMENT, m_unopenedPacks.Select(pack => pack.ToXml()));
		}

		public void UnopenedPacksFromXml(XElement element)
		{
			// A missing element means there are no unopened packs.
			m_unopenedPacks = element == null ? new List<ShardCardPack>() : element.Elements("ShardCardPack").Select(ShardCardPack.ParseFromXml).ToList();
		}
		#endregion
	}
}
