/*
 * Keeps one player's saved state: currencies, tickets, what is owned and used, records and career
 * stats, uniforms, season pass progress, bundles, notifications and news. The constructor reads
 * all of it from a save element, gives each missing part a default and pads lists to the lengths
 * that other code indexes into. It also hands the shard, reward, inbox and unopened pack elements
 * to those singleton managers, while objectives wait for AppLaunchComplete. Ownership checks
 * combine the user's own id lists with items owned through ShardManager. Purchases go through
 * Spend, which changes nothing when the balance is short, and the Serialize methods build save
 * elements in the formats the constructor reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectPersistence
{
    public class User
    {
        /// <summary>
        /// Compared with the saved GameVersion only to log a mismatch; the save is read the same
        /// way whatever version wrote it.
        /// </summary>
        public const string CURRENT_VERSION = "3.2.0";
        public const int CURRENT_DERBY_YEAR = 2018;
        public const int DEFAULT_PLAYER = 195;
        public const int DEFAULT_STADIUM = 1;

        /// <summary>
        /// A new save starts with this many tickets, and TicketsMax doubles it once for each
        /// doubler owned.
        /// </summary>
        private const int BASE_TICKETS_MAX = 5;
        private static readonly TimeSpan TICKET_AWARD_TIME = TimeSpan.FromMinutes(30);
        /// <summary>
        /// Collected game rewards older than this are dropped when the save is read.
        /// </summary>
        private static readonly TimeSpan COLLECTED_GAME_KEEP_TIME = TimeSpan.FromDays(30);

        public delegate void OnNewsEventAdded(NewsEvent newsEvent);
        public OnNewsEventAdded m_newsEventAddedCallback;

        /// <summary>Thresholds of the onboarding stages, named as the tutorial steps they follow.</summary>
        public static class OnboardingStateTypes
        {
            public const OnboardingManager.eStage ONBOARD_CHAMP_UPGRADES_4 = OnboardingManager.eStage.Derby;
        }

        public class ConsumableOwned
        {
            public int Id;
            public int Count;

            public ConsumableOwned(int id, int count)
            {
                Id = id;
                Count = count;
            }

            public ConsumableOwned(XElement element)
            {
                Id = Convert.ToInt32(element.Attribute("id").Value);
                // A Consumable without a count attribute counts as one, while Serialize always
                // writes the count.
                Count = element.Attribute("count") == null ? 1 : Convert.ToInt32(element.Attribute("count").Value);
            }

            public static XElement Serialize(List<ConsumableOwned> consumables)
            {
                return new XElement("ConsumablesOwned", consumables.Select(c => new XElement("Consumable", new XAttribute("id", c.Id), new XAttribute("count", c.Count))));
            }
        }

        /// <summary>
        /// One entry per player who has a uniform or pant style chosen. A null Uniform means the
        /// player's default uniform is worn.
        /// </summary>
        private class UniformChoice
        {
            public int PlayerId;
            public UniformData Uniform;
            public UniformData.PantStyle PantStyle;
        }

        private class BundlePurchase
        {
            public int Id;
            public DateTime Time;
        }

        private class UnlockedBundle
        {
            public int Id;
            public string Type;
            public DateTime UnlockTime;
        }

        private int m_coins;
        private int m_seltaLor;
        private int m_tickets;
        private int m_fakeCoins;
        private int m_fakeBucks;
        private List<ConsumableOwned> m_consumablesOwned = new List<ConsumableOwned>();
        private List<EventNotification> m_eventNotifications = new List<EventNotification>();
        private List<NewsEvent> m_newsEvents = new List<NewsEvent>();
        private List<UniformData> m_uniformsOwned = new List<UniformData>();
        private List<UniformChoice> m_uniformChoices = new List<UniformChoice>();
        private List<SeasonProgress> m_seasonProgress = new List<SeasonProgress>();
        private List<CollectedGameReward> m_collectedGames = new List<CollectedGameReward>();
        private List<BundlePurchase> m_bundlePurchases = new List<BundlePurchase>();
        private List<UnlockedBundle> m_unlockedBundles = new List<UnlockedBundle>();
        private XElement m_marketCards = new XElement("MarketCards");
        private XElement m_pendingObjectives;

        public User(XElement element)
        {
            // Every part of the save is optional: a missing id reads as 0, and the other fields
            // fall back to the defaults passed below.
            Id = element.Attribute("id") == null ? 0 : Convert.ToInt32(element.Attribute("id").Value);
            Username = Text(element, "Username");
            FirstBoot = Flag(element, "FirstBoot", true);
            UTSubmitted = Flag(element, "UTSubmitted", false);
            SendFirstCoinPurchaseEvent = Flag(element, "SendFirstCoinPurchaseEvent", false);
            SendFirstMLBuckPurchaseEvent = Flag(element, "SendFirstMLBuckPurchaseEvent", false);
            SendFirstLoginEvent = Flag(element, "SendFirstLoginEvent", true);
            SendFirstMultiplayerEvent = Flag(element, "SendFirstMultiplayerEvent", true);
            // Only the text 1 turns a tutorial on. The list is then padded with true to one entry
            // per tutorial type, so a saved 1,0 with four types gives true, false, true, true.
            ShowTutorial = Csv(element, "ShowTutorial").Select(x => x == "1").ToList();
            while (ShowTutorial.Count < Enum.GetValues(typeof(UserStore.eTutorialType)).Length)
            {
                ShowTutorial.Add(true);
            }
            m_coins = Number(element, "Currency", 0);
            m_seltaLor = Number(element, "SeltaLor", 0);
            // A save without Tickets starts full at the base maximum of five.
            m_tickets = Number(element, "Tickets", BASE_TICKETS_MAX);
            TicketDoubler = Flag(element, "TicketDoubler", false);
            DoubleDoubler = Flag(element, "DoubleDoubler", false);
            LastTicketAwardTime = Time(element, "LastTicketAwardTime");
            LastRateMessageTime = Time(element, "RateMessageShownTime");
            HasRatedApp = Flag(element, "RatedApp", false);
            HasViewedOnlineInfo = Flag(element, "ViewedOnlineInfo", false);
            HasLoggedInWithFacebook = Flag(element, "HasLoggedInWithFacebook", false);
            HasLoggedInWithCYVERA = Flag(element, "HasLoggedInWithCYVERA", false);
            CyveraID = Number(element, "CyveraID", 0);
            AppleId = Text(element, "AppleId");
            OktaId = Text(element, "OktaId");
            CyveraFingerprint = Text(element, "CyveraFingerprint");
            FBAccessToken = Text(element, "FBAccessToken");
            PushToken = Text(element, "PushToken");
            string savedVersion = Text(element, "GameVersion");
            // A save from another version is only logged; nothing is migrated.
            if (savedVersion.Length > 0 && savedVersion != CURRENT_VERSION)
            {
                Debug.Log("User save of version '" + savedVersion + "' read by version " + CURRENT_VERSION);
            }
            CountUntilAskRate = Number(element, "CountUntilAskRate", 0);
            PlayersOwned = Ints(element, "PlayersOwned");
            BatsOwned = Ints(element, "BatsOwned");
            CleatsOwned = Ints(element, "CleatsOwned");
            GlovesOwned = Ints(element, "GlovesOwned");
            StadiumsOwned = Ints(element, "StadiumsOwned");
            StadiumUsed = Number(element, "StadiumUsed", DEFAULT_STADIUM);
            if (element.Element("ConsumablesOwned") != null)
            {
                m_consumablesOwned = element.Element("ConsumablesOwned").Elements("Consumable").Select(x => new ConsumableOwned(x)).ToList();
            }
            ConsumableSlotsUnlocked = Number(element, "ConsumableSlotsUnlocked", 1);
            PlayerUsed = Number(element, "PlayerUsed", DEFAULT_PLAYER);
            // -1 marks no alternate team, and IsUsingAltTeam only counts ids above 0.
            AltTeam = Number(element, "AltTeam", -1);
            EquipmentUsed = Ints(element, "EquipmentUsed");
            // Padded with -1, meaning nothing equipped, to three slots, because the active and set
            // equipment members index this list by the equipment type's value.
            while (EquipmentUsed.Count < 3)
            {
                EquipmentUsed.Add(-1);
            }
            ConsumablesUsed = Ints(element, "ConsumablesUsed");
            Settings = Ints(element, "Settings");
            // Five settings, each defaulting to 1 when the save has fewer.
            while (Settings.Count < 5)
            {
                Settings.Add(1);
            }
            BonusBallCountdown = Ints(element, "BonusBallCountdown");
            // A missing CareerStats element is replaced by an empty one, so every stat list is
            // still padded with zeros.
            XElement career = element.Element("CareerStats") ?? new XElement("CareerStats");
            // The stat type tables are indexed [mode][players]: in the first index 0 is arcade and
            // 1 authentic, in the second 0 is multiplayer and 1 single. Each list is padded to its
            // table's length, so a stat's position in the table is its position here.
            StatsMPArcade = Floats(career, "MPArcade", UserStore.ModeCareerStatsType[0][0].Length);
            StatsSPArcade = Floats(career, "SPArcade", UserStore.ModeCareerStatsType[0][1].Length);
            StatsMPAuthentic = Floats(career, "MPAuthentic", UserStore.ModeCareerStatsType[1][0].Length);
            StatsSPAuthentic = Floats(career, "SPAuthentic", UserStore.ModeCareerStatsType[1][1].Length);
            RecordsAuthenticSingle = Floats(element, "RecordsAuthenticSingle", UserStore.ModeRecordType[1][1].Length);
            // Timestamps are padded with DateTime.MinValue to the count of their records, so a
            // record and its time share an index.
            RecordsAuthenticSingleTimeStamp = Times(element, "RecordsAuthenticSingleTimeStamp", RecordsAuthenticSingle.Count);
            RecordsAuthenticMulti = Floats(element, "RecordsAuthenticMulti", UserStore.ModeRecordType[1][0].Length);
            RecordsAuthenticMultiTimeStamp = Times(element, "RecordsAuthenticMultiTimeStamp", RecordsAuthenticMulti.Count);
            RecordsArcadeSingle = Floats(element, "RecordsArcadeSingle", UserStore.ModeRecordType[0][1].Length);
            RecordsArcadeSingleTimeStamp = Times(element, "RecordsArcadeSingleTimeStamp", RecordsArcadeSingle.Count);
            RecordsArcadeMulti = Floats(element, "RecordsArcadeMulti", UserStore.ModeRecordType[0][0].Length);
            RecordsArcadeMultiTimeStamp = Times(element, "RecordsArcadeMultiTimeStamp", RecordsArcadeMulti.Count);
            LastCheckinTime = Time(element, "LastCheckinTime");
            // A save without ConsecutiveDayStreak takes its streak from ViewedRateAppCount, or 0
            // when both are missing.
            ConsecutiveDaysCount = Number(element, "ConsecutiveDayStreak", Number(element, "ViewedRateAppCount", 0));
            m_newsEvents = NewsEvent.ListFromXElement(element.Element("NewsEvents"));
            InventoryTutorialState = Inventory.ParseTutorialState(Text(element, "InventoryTutorialState"));
            CrossboardState = Inventory.ParseCrossboardState(Text(element, "CrossboardState"));
            OnboardingState = OnboardingManager.ParseStage(Text(element, "OnboardingState"));

            // These singleton managers are handed their parts of this save while the user is read.
            // The inbox falls back to its older element name.
            ShardManager.Instance.InitFromXml(element.Element(ShardManager.SHARDS_ELEMENT));
            RewardManager.Instance.InitFromXml(element.Element(RewardManager.CARD_PACKS));
            InboxManager.Instance.InitFromXml(element.Element(InboxManager.INBOX_ELEMENT) ?? element.Element(InboxManager.OLD_INBOX_ELEMENT));
            CardPackManager.Instance.UnopenedPacksFromXml(element.Element(CardPackManager.UNOPENED_PACKS_ELEMENT));
            // Objectives are only kept here and are restored in AppLaunchComplete, once the
            // content is loaded.
            m_pendingObjectives = element.Element(ObjectivesManager.OBJECTIVES_ELEMENT);

            foreach (XElement purchase in Children(element, "BundlePurchases", "Bundle"))
            {
                // Times are stored as the long from DateTime.ToBinary, as
                // SerializedBundlePurchases writes them.
                m_bundlePurchases.Add(new BundlePurchase { Id = Convert.ToInt32(purchase.Attribute("id").Value), Time = DateTime.FromBinary(Convert.ToInt64(purchase.Attribute("time").Value)) });
            }
            // Notifications that are not valid are dropped on reading, as they are on writing.
            m_eventNotifications = Children(element, "EventNotifications", "Notification").Select(EventNotification.FromXML).Where(x => x.IsValid()).ToList();
            foreach (XElement bundle in Children(element, "UnlockedBundles", "Bundle"))
            {
                m_unlockedBundles.Add(new UnlockedBundle { Id = Convert.ToInt32(bundle.Attribute("id").Value), Type = bundle.Attribute("type").Value, UnlockTime = DateTime.FromBinary(Convert.ToInt64(bundle.Attribute("unlockTime").Value)) });
            }
            if (element.Element("MarketCards") != null)
            {
                // A copy is kept, so later changes to the read document and to this user's cards
                // do not affect each other.
                m_marketCards = new XElement(element.Element("MarketCards"));
            }
            m_uniformsOwned = Children(element, "Uniforms", "Uniform").Select(UniformData.ParseFromXml).ToList();
            // Active entries share the Uniforms element with the owned uniforms, and the pants
            // attribute must name a PantStyle member.
            foreach (XElement choice in Children(element, "Uniforms", "Active"))
            {
                m_uniformChoices.Add(new UniformChoice
                {
                    PlayerId = Convert.ToInt32(choice.Attribute("playerId").Value),
                    Uniform = choice.Element("Uniform") == null ? null : UniformData.ParseFromXml(choice.Element("Uniform")),
                    PantStyle = (UniformData.PantStyle)Enum.Parse(typeof(UniformData.PantStyle), choice.Attribute("pants").Value)
                });
            }
            m_seasonProgress = Children(element, "SeasonProgress", "Season").Select(SeasonProgress.FromXML).ToList();
            // Games collected more than 30 days ago are dropped, so after that
            // GameHasBeenCollected no longer knows them.
            m_collectedGames = Children(element, "SeasonProgress", "CollectedGameReward").Select(CollectedGameReward.FromXML).Where(x => !x.IsOlderThan(COLLECTED_GAME_KEEP_TIME)).ToList();
        }

        #region Reading the save
        private static IEnumerable<XElement> Children(XElement element, string listName, string itemName)
        {
            XElement list = element.Element(listName);
            // A missing list element yields no items rather than null.
            return list == null ? Enumerable.Empty<XElement>() : list.Elements(itemName);
        }

        private static string Text(XElement element, string name)
        {
            return element.Element(name) == null ? string.Empty : element.Element(name).Value;
        }

        private static int Number(XElement element, string name, int defaultValue)
        {
            string text = Text(element, name);
            // Empty or missing text gives the default. Any other text must be an integer, or
            // Convert.ToInt32 throws.
            return text.Length == 0 ? defaultValue : Convert.ToInt32(text);
        }

        private static bool Flag(XElement element, string name, bool defaultValue)
        {
            string text = Text(element, name);
            // 1 or true in any letter case means true; any other non-empty text means false.
            return text.Length == 0 ? defaultValue : (text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase));
        }

        private static DateTime Time(XElement element, string name)
        {
            string text = Text(element, name);
            // A missing time is DateTime.MinValue, which AwardTickets treats as never awarded.
            return text.Length == 0 ? DateTime.MinValue : DateTime.FromBinary(Convert.ToInt64(text));
        }

        private static string[] Csv(XElement element, string name)
        {
            string text = Text(element, name);
            // Empty text gives no items, because splitting an empty string would yield one empty
            // item that the number conversions cannot read.
            return text.Length == 0 ? new string[0] : text.Split(',');
        }

        private static List<int> Ints(XElement element, string name)
        {
            return Csv(element, name).Select(x => Convert.ToInt32(x)).ToList();
        }

        private static List<float> Floats(XElement element, string name, int count)
        {
            // Read with the invariant culture, so 1.5 parses the same on a device whose culture
            // writes 1,5.
            List<float> values = Csv(element, name).Select(x => Convert.ToSingle(x, System.Globalization.CultureInfo.InvariantCulture)).ToList();
            while (values.Count < count)
            {
                values.Add(0f);
            }
            return values;
        }

        private static List<DateTime> Times(XElement element, string name, int count)
        {
            // Unlike Time, these timestamps are stored as text and parsed with the invariant
            // culture.
            List<DateTime> values = Csv(element, name).Select(x => DateTime.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToList();
            while (values.Count < count)
            {
                values.Add(DateTime.MinValue);
            }
            return values;
        }
        #endregion

        #region Account
        public int Id { get; private set; }
        public string Username { get; set; }
        public bool FirstBoot { get; private set; }
        public bool UTSubmitted { get; set; }
        public bool SendFirstCoinPurchaseEvent { get; set; }
        public bool SendFirstMLBuckPurchaseEvent { get; set; }
        public bool SendFirstLoginEvent { get; set; }
        public bool SendFirstMultiplayerEvent { get; set; }
        public bool HasLoggedInWithFacebook { get; set; }
        public bool HasLoggedInWithCYVERA { get; set; }
        public int CyveraID { get; set; }
        public string AppleId { get; set; }
        public string OktaId { get; set; }
        public string CyveraFingerprint { get; set; }
        public string FBAccessToken { get; set; }
        public string PushToken { get; set; }
        public int CountUntilAskRate { get; set; }
        public DateTime LastRateMessageTime { get; set; }
        public bool HasRatedApp { get; set; }
        public bool HasViewedOnlineInfo { get; set; }
        public DateTime LastCheckinTime { get; set; }
        public int ConsecutiveDaysCount { get; set; }
        public List<int> Settings { get; private set; }
        public List<bool> ShowTutorial { get; private set; }
        public List<int> BonusBallCountdown { get; private set; }
        public Inventory.TutorialState InventoryTutorialState { get; set; }
        public Inventory.CrossboardState CrossboardState { get; set; }
        public OnboardingManager.eStage OnboardingState { get; set; }

        public bool UserHasLoggedIn
        {
            get { return HasLoggedInWithFacebook || HasLoggedInWithCYVERA; }
        }

        public bool MultiplayerUnlocked
        {
            // Needs both a completed onboarding and the multiplayer unlock level from the
            // tunables.
            get { return OnboardingState == OnboardingManager.eStage.Complete && LevelManager.Instance.CurrentLevel >= DatabaseManager.TunableDB.TunableData.Levels.MultiplayerUnlock; }
        }

        public void FirstBootComplete()
        {
            FirstBoot = false;
        }

        /// <summary>The content is loaded: the objectives the save holds can now be restored, and a launch counts toward asking for a rating.</summary>
        public void AppLaunchComplete()
        {
            // The pending objectives are used once and then cleared, so a later call does not
            // restore them again.
            if (m_pendingObjectives != null)
            {
                ObjectivesManager.Instance.InitUserObjectives(m_pendingObjectives);
                m_pendingObjectives = null;
            }
            // Counts down by one per launch and saves only while above zero, so it stops at 0.
            if (CountUntilAskRate > 0)
            {
                CountUntilAskRate--;
                DatabaseManager.UserDb.SaveList();
            }
        }

        public void SentFirstCoinPurchaseEvent()
        {
            SendFirstCoinPurchaseEvent = false;
        }

        public void SentFirstMLBuckPurchaseEvent()
        {
            SendFirstMLBuckPurchaseEvent = false;
        }

        public void SaveAllUserData()
        {
            DatabaseManager.UserDb.SaveList();
        }

        /// <summary>Forgets everything the player owns and did (the "forget me" request); the next launch starts from the template.</summary>
        public void ClearUserData()
        {
            // Clears the account fields, the currencies and the owned, used and earned lists in
            // memory; this method does not save them.
            Username = AppleId = OktaId = CyveraFingerprint = FBAccessToken = PushToken = string.Empty;
            CyveraID = 0;
            HasLoggedInWithFacebook = HasLoggedInWithCYVERA = false;
            m_coins = m_seltaLor = m_tickets = 0;
            PlayersOwned.Clear();
            BatsOwned.Clear();
            CleatsOwned.Clear();
            GlovesOwned.Clear();
            StadiumsOwned.Clear();
            m_consumablesOwned.Clear();
            ConsumablesUsed.Clear();
            m_uniformsOwned.Clear();
            m_uniformChoices.Clear();
            m_seasonProgress.Clear();
            m_collectedGames.Clear();
            m_bundlePurchases.Clear();
            m_unlockedBundles.Clear();
            m_eventNotifications.Clear();
            m_newsEvents.Clear();
            m_marketCards.RemoveNodes();
        }
        #endregion

        #region Currency
        public int Coins
        {
            get { return m_coins; }
            // Balances never go below zero: setting -5 stores 0, and a deduction larger than the
            // balance empties it.
            set { m_coins = Math.Max(0, value); }
        }

        public int SeltaLor
        {
            get { return m_seltaLor; }
            set { m_seltaLor = Math.Max(0, value); }
        }

        public void IncrementSeltaLor(int amount, bool save = true)
        {
            // A negative amount lowers the balance, stopping at zero.
            SeltaLor += amount;
            if (save) SaveAllUserData();
        }

        /// <summary>Shows currency a revealed card brings before the pack is saved; the silent increase that follows only adds what is not shown yet.</summary>
        public void FakeCoinIncrease(int amount)
        {
            // m_fakeCoins holds how much of the balance has been shown ahead of the real award.
            m_fakeCoins += amount;
            Coins += amount;
        }

        public void FakeBuckIncrease(int amount)
        {
            m_fakeBucks += amount;
            SeltaLor += amount;
        }

        public void SilentCoinIncrease(int amount, bool save)
        {
            // Example: after FakeCoinIncrease(100), SilentCoinIncrease(150) finds 100 already
            // shown, clears the fake amount and adds 50, so 150 is added in all.
            // SilentCoinIncrease(60) would instead add nothing and leave 40 to be matched later. A
            // negative amount matches nothing and is applied in full.
            int shown = Math.Min(m_fakeCoins, Math.Max(0, amount));
            m_fakeCoins -= shown;
            Coins += amount - shown;
            if (save) SaveAllUserData();
        }

        public void SilentBuckIncrease(int amount, bool save)
        {
            // Matches bucks shown by FakeBuckIncrease the same way coins are matched.
            int shown = Math.Min(m_fakeBucks, Math.Max(0, amount));
            m_fakeBucks -= shown;
            SeltaLor += amount - shown;
            if (save) SaveAllUserData();
        }

        /// <summary>Bucks a result earns: doubled while the double doubler is owned.</summary>
        public int CalculateSeltaLorToAward(int reward)
        {
            return DoubleDoubler ? reward * 2 : reward;
        }

        /// <summary>
        /// Checks the balance before taking anything, so a short balance changes nothing. Every
        /// type other than Coins is taken from SeltaLor.
        /// </summary>
        private bool Spend(Currency.Type type, int cost)
        {
            if (type == Currency.Type.Coins)
            {
                if (Coins < cost) return false;
                Coins -= cost;
            }
            else
            {
                if (SeltaLor < cost) return false;
                SeltaLor -= cost;
            }
            return true;
        }
        #endregion

        #region Tickets
        public bool TicketDoubler { get; private set; }
        public bool DoubleDoubler { get; private set; }
        public DateTime LastTicketAwardTime { get; private set; }
        public bool HasSpentTicket { get; set; }

        public int TicketsMax
        {
            // 5 with no doubler, 10 with one and 20 with both.
            get { return BASE_TICKETS_MAX * (TicketDoubler ? 2 : 1) * (DoubleDoubler ? 2 : 1); }
        }

        public int Tickets
        {
            get
            {
                // Reading Tickets first awards any tickets earned since the last award, so a get
                // may change state.
                AwardTickets();
                return m_tickets;
            }
            set
            {
                // When a full count drops below the maximum, the half-hour clock starts now. The
                // first ticket then comes back 30 minutes after that spend, not at once.
                if (m_tickets >= TicketsMax && value < TicketsMax)
                {
                    LastTicketAwardTime = TimeUtil.Now();
                }
                m_tickets = Math.Max(0, value);
            }
        }

        /// <summary>A ticket comes back every half hour of waiting, up to the maximum.</summary>
        private void AwardTickets()
        {
            // No time is counted while the count is full; the setter restarts the clock when it
            // drops.
            if (m_tickets >= TicketsMax)
            {
                return;
            }
            DateTime now = TimeUtil.Now();
            // A time that was never set, or one in the future as after the device clock is turned
            // back, restarts the clock from now without awarding anything.
            if (LastTicketAwardTime == DateTime.MinValue || LastTicketAwardTime > now)
            {
                LastTicketAwardTime = now;
                return;
            }
            // Example: a last award at 10:00 and now 11:10 gives 70 / 30 = 2 whole periods.
            int earned = (int)((now - LastTicketAwardTime).Ticks / TICKET_AWARD_TIME.Ticks);
            if (earned > 0)
            {
                m_tickets = Math.Min(TicketsMax, m_tickets + earned);
                // The clock moves forward by whole periods only, to 11:00 in the example, so the
                // remaining 10 minutes count toward the next ticket.
                LastTicketAwardTime = LastTicketAwardTime.AddTicks(earned * TICKET_AWARD_TIME.Ticks);
            }
        }

        public void CheckTickets(int needed, Action onEnough, Action onShort)
        {
            if (Tickets >= needed)
            {
                if (onEnough != null) onEnough();
            }
            else if (onShort != null)
            {
                onShort();
            }
        }

        public void PurchaseTicketDoubler()
        {
            TicketDoubler = true;
            // Buying refills tickets to the new maximum, while the restore methods only set the
            // flag.
            m_tickets = TicketsMax;
        }

        public void RestoreTicketDoubler()
        {
            TicketDoubler = true;
        }

        public void PurchaseDoubleDoubler()
        {
            DoubleDoubler = true;
            m_tickets = TicketsMax;
        }

        public void RestoreDoubleDoubler()
        {
            DoubleDoubler = true;
        }
        #endregion

        #region Players and equipment
        public List<int> PlayersOwned { get; private set; }
        public List<int> BatsOwned { get; private set; }
        public List<int> CleatsOwned { get; private set; }
        public List<int> GlovesOwned { get; private set; }
        public int PlayerUsed { get; set; }
        public int AltTeam { get; set; }
        public List<int> EquipmentUsed { get; private set; }

        /// <summary>
        /// Each slot is indexed by the type's enum value, relying on EquipmentUsed having three
        /// slots.
        /// </summary>
        public int ActiveBat { get { return EquipmentUsed[(int)EquipmentStore.eEquipmentType.Bat]; } }
        public int ActiveCleat { get { return EquipmentUsed[(int)EquipmentStore.eEquipmentType.Cleat]; } }
        public int ActiveGlove { get { return EquipmentUsed[(int)EquipmentStore.eEquipmentType.Glove]; } }

        public void SetBat(int id) { EquipmentUsed[(int)EquipmentStore.eEquipmentType.Bat] = id; }
        public void SetCleat(int id) { EquipmentUsed[(int)EquipmentStore.eEquipmentType.Cleat] = id; }
        public void SetGlove(int id) { EquipmentUsed[(int)EquipmentStore.eEquipmentType.Glove] = id; }

        // Bat and glove by their type; any other equipment is worn as cleats.
        public void SetEquipment(IEquipment item)
        {
            if (item.Type == EquipmentStore.eEquipmentType.Bat)
                SetBat(item.Id);
            else if (item.Type == EquipmentStore.eEquipmentType.Glove)
                SetGlove(item.Id);
            else
                SetCleat(item.Id);
        }

        public bool IsUsingAltTeam()
        {
            return AltTeam > 0;
        }

        public bool OwnsPlayer(int id)
        {
            // Owned either outright or through player shards.
            return PlayersOwned.Contains(id) || ShardManager.Instance.IsItemOwned(ShardData.ShardType.Player, id);
        }

        public bool PurchasePlayer(int id)
        {
            Player player = DatabaseManager.PlayerDb.GetPlayer(id);
            // The cheaper checks run before Spend, so no bucks are taken for an unknown or already
            // owned player. Players are always paid in SeltaLor.
            if (player == null || OwnsPlayer(id) || !Spend(Currency.Type.SeltaLor, player.Cost))
            {
                return false;
            }
            PlayersOwned.Add(id);
            UnlockDefaultUniformForPlayer(player);
            return true;
        }

        private List<int> OwnedList(EquipmentStore.eEquipmentType type)
        {
            switch (type)
            {
                case EquipmentStore.eEquipmentType.Bat: return BatsOwned;
                case EquipmentStore.eEquipmentType.Cleat: return CleatsOwned;
                case EquipmentStore.eEquipmentType.Glove: return GlovesOwned;
                // Types without an owned list give null, which the callers treat as not owned
                // through this user's lists.
                default: return null;
            }
        }

        public bool OwnsEquipment(IEquipment equipment)
        {
            List<int> owned = OwnedList(equipment.Type);
            // Shard ownership is still checked for types that have no owned list.
            return (owned != null && owned.Contains(equipment.Id)) || ShardManager.Instance.IsItemOwned(ShardManager.EquipmentToShardTypeConversion(equipment.Type), equipment.Id);
        }

        public bool IsUsingEquipment(IEquipment equipment)
        {
            // Only types with an owned list can be in use.
            return OwnedList(equipment.Type) != null && EquipmentUsed[(int)equipment.Type] == equipment.Id;
        }

        public bool PurchaseEquipment(int id, EquipmentStore.eEquipmentType type)
        {
            IEquipment equipment = DatabaseManager.EquipmentDb.GetEquipmentByType(id, type);
            List<int> owned = OwnedList(type);
            // Spend comes last, so nothing is charged when the item is unknown or already owned.
            // Cost is the sale price while a sale is active.
            if (equipment == null || owned == null || owned.Contains(id) || !Spend(equipment.CostType, equipment.Cost))
            {
                return false;
            }
            owned.Add(id);
            return true;
        }
        #endregion

        #region Stadiums
        public List<int> StadiumsOwned { get; private set; }
        public int StadiumUsed { get; set; }

        public bool OwnsStadium(int id)
        {
            // The default stadium counts as owned without being in any list.
            return id == DEFAULT_STADIUM || StadiumsOwned.Contains(id) || ShardManager.Instance.IsItemOwned(ShardData.ShardType.Stadium, id);
        }

        public bool HasStadiumActive(int id)
        {
            return OwnsStadium(id);
        }

        public void RestoreStadium(int id)
        {
            // Kept free of duplicates, so restoring twice adds the stadium once.
            if (!StadiumsOwned.Contains(id))
            {
                StadiumsOwned.Add(id);
            }
        }
        #endregion

        #region Consumables
        public List<ConsumableOwned> ConsumablesOwned { get { return m_consumablesOwned; } }
        public List<int> ConsumablesUsed { get; private set; }
        public int ConsumableSlotsUnlocked { get; set; }
        public bool WasUsing2TimesCoins { get; set; }
        public bool WasUsing3TimesCoins { get; set; }

        public bool ActiveConsumablesUnlocked
        {
            // The first slot holds the passive boost, so active boosts need a second slot.
            get { return ConsumableSlotsUnlocked > 1; }
        }

        public IConsumable PassiveConsumableUsed
        {
            get { return ConsumableUsed(ConsumableStore.eType.Passive); }
        }

        public IConsumable ActiveConsumableUsed
        {
            get { return ConsumableUsed(ConsumableStore.eType.Active); }
        }

        public bool IsUsingAnyBoost
        {
            get { return PassiveConsumableUsed != null || ActiveConsumableUsed != null; }
        }

        private IConsumable ConsumableUsed(ConsumableStore.eType type)
        {
            // Returns the first used id of the type that still exists and is still owned. A boost
            // whose count has reached 0 no longer counts as used.
            return ConsumablesUsed.Select(id => DatabaseManager.ConsumableDb.GetConsumable(id)).FirstOrDefault(c => c != null && c.Type == type && IsConsumableOwned(c.Id));
        }

        public int NumConsumablesOwned(int id)
        {
            ConsumableOwned owned = m_consumablesOwned.Find(c => c.Id == id);
            return owned == null ? 0 : owned.Count;
        }

        public bool IsConsumableOwned(int id)
        {
            return NumConsumablesOwned(id) > 0;
        }

        public bool IsUsingConsumable(IConsumable consumable)
        {
            return consumable != null && ConsumablesUsed.Contains(consumable.Id);
        }

        public void AddConsumable(int id, int count = 1)
        {
            // Counts merge into one entry per id rather than adding a second entry.
            ConsumableOwned owned = m_consumablesOwned.Find(c => c.Id == id);
            if (owned == null)
            {
                m_consumablesOwned.Add(new ConsumableOwned(id, count));
            }
            else
            {
                owned.Count += count;
            }
        }

        public bool PurchaseConsumable(int id)
        {
            IConsumable consumable = DatabaseManager.ConsumableDb.GetConsumable(id);
            if (consumable == null || !Spend(consumable.CostType, consumable.Cost))
            {
                return false;
            }
            AddConsumable(id);
            return true;
        }

        /// <summary>Puts an owned boost in its slot (one passive, one active once unlocked), replacing the one there.</summary>
        public void SetConsumableUsed(int id)
        {
            IConsumable consumable = DatabaseManager.ConsumableDb.GetConsumable(id);
            // Unknown or unowned boosts, and active boosts without an unlocked slot, are ignored
            // silently.
            if (consumable == null || !IsConsumableOwned(id) || (consumable.Type == ConsumableStore.eType.Active && !ActiveConsumablesUnlocked))
            {
                return;
            }
            // Removes the boost of the same type and any ids no longer in the database, so each
            // type holds one at most. Example: with passive A and active B in use, setting passive
            // C leaves B and C.
            ConsumablesUsed.RemoveAll(used =>
            {
                IConsumable other = DatabaseManager.ConsumableDb.GetConsumable(used);
                return other == null || other.Type == consumable.Type;
            });
            ConsumablesUsed.Add(id);
        }

        public void ClearConsumables()
        {
            ConsumablesUsed.Clear();
        }
        #endregion

        #region Records and stats
        public List<float> StatsMPArcade { get; private set; }
        public List<float> StatsSPArcade { get; private set; }
        public List<float> StatsMPAuthentic { get; private set; }
        public List<float> StatsSPAuthentic { get; private set; }
        public List<float> RecordsAuthenticSingle { get; private set; }
        public List<DateTime> RecordsAuthenticSingleTimeStamp { get; private set; }
        public List<float> RecordsAuthenticMulti { get; private set; }
        public List<DateTime> RecordsAuthenticMultiTimeStamp { get; private set; }
        public List<float> RecordsArcadeSingle { get; private set; }
        public List<DateTime> RecordsArcadeSingleTimeStamp { get; private set; }
        public List<float> RecordsArcadeMulti { get; private set; }
        public List<DateTime> RecordsArcadeMultiTimeStamp { get; private set; }

        private List<float> CareerStats(bool isAuthentic, bool isSinglePlayer)
        {
            return isAuthentic ? (isSinglePlayer ? StatsSPAuthentic : StatsMPAuthentic) : (isSinglePlayer ? StatsSPArcade : StatsMPArcade);
        }

        private List<float> Records(bool isAuthentic, bool isSinglePlayer)
        {
            return isAuthentic ? (isSinglePlayer ? RecordsAuthenticSingle : RecordsAuthenticMulti) : (isSinglePlayer ? RecordsArcadeSingle : RecordsArcadeMulti);
        }

        private List<DateTime> RecordTimes(bool isAuthentic, bool isSinglePlayer)
        {
            return isAuthentic ? (isSinglePlayer ? RecordsAuthenticSingleTimeStamp : RecordsAuthenticMultiTimeStamp) : (isSinglePlayer ? RecordsArcadeSingleTimeStamp : RecordsArcadeMultiTimeStamp);
        }

        private static int RecordIndex(StatsTracker.eStatType type, bool isAuthentic, bool isSinglePlayer)
        {
            // The stat's position in the mode's record table, or -1 when that mode keeps no record
            // of it.
            return Array.IndexOf(UserStore.ModeRecordType[isAuthentic ? 1 : 0][isSinglePlayer ? 1 : 0], type);
        }

        public float GetRecord(StatsTracker.eStatType type, bool isAuthentic, bool isSinglePlayer)
        {
            DateTime time;
            return GetRecord(type, isAuthentic, isSinglePlayer, out time);
        }

        public float GetRecord(StatsTracker.eStatType type, bool isAuthentic, bool isSinglePlayer, out DateTime time)
        {
            int index = RecordIndex(type, isAuthentic, isSinglePlayer);
            // A stat the mode does not record reads as 0 at DateTime.MinValue.
            time = index < 0 ? DateTime.MinValue : RecordTimes(isAuthentic, isSinglePlayer)[index];
            return index < 0 ? 0f : Records(isAuthentic, isSinglePlayer)[index];
        }

        /// <summary>Keeps the value as the record when it beats it (a lower place, a higher anything else); true when it did.</summary>
        public bool VerifyNewRecord(StatsTracker.eStatType type, bool isAuthentic, bool isSinglePlayer, float value, DateTime time)
        {
            int index = RecordIndex(type, isAuthentic, isSinglePlayer);
            // Values of zero or less never count, since 0 marks an empty record.
            if (index < 0 || value <= 0)
            {
                return false;
            }
            List<float> records = Records(isAuthentic, isSinglePlayer);
            float best = records[index];
            // An empty record is always beaten. For Placed lower wins, so a best of 3 falls to 2.
            // For any other stat 10 beats 9, and an equal value does not count.
            bool beaten = best <= 0 || (type == StatsTracker.eStatType.Placed ? value < best : value > best);
            if (beaten)
            {
                records[index] = value;
                RecordTimes(isAuthentic, isSinglePlayer)[index] = time;
            }
            return beaten;
        }

        /// <summary>Adds a finished game's stats to the career of its mode, and notes the coin boosts it was played with.</summary>
        private object m_statsGame;
        private float[] m_statsCounted;

        /// <summary>A game's running totals, given at each round's end and at its end: the career gets what this game has not given yet.</summary>
        public void UpdateStats(float[] stats, bool isAuthentic, bool isSinglePlayer)
        {
            // A different GameManagerBase instance means a new game, so the amounts already
            // counted start again at zero.
            if (m_statsCounted == null || m_statsGame != (object)GameManagerBase.Instance)
            {
                m_statsGame = GameManagerBase.Instance;
                m_statsCounted = new float[stats.Length];
            }
            StatsTracker.eStatType[] types = UserStore.ModeCareerStatsType[isAuthentic ? 1 : 0][isSinglePlayer ? 1 : 0];
            List<float> career = CareerStats(isAuthentic, isSinglePlayer);
            for (int i = 0; i < types.Length; i++)
            {
                // stats is indexed by stat type value and career by position in the mode's table.
                // Example: home runs given as 3 after the first round and 5 at the end add 3 and
                // then 2.
                career[i] += stats[(int)types[i]] - m_statsCounted[(int)types[i]];
            }
            // A clone, so later changes to the caller's array do not shift the baseline.
            m_statsCounted = (float[])stats.Clone();
            foreach (IConsumable used in new[] { PassiveConsumableUsed, ActiveConsumableUsed })
            {
                // This method only sets these flags and never clears them.
                if (used != null && used.Effect == ConsumableStore.eEffect.X2Coins) WasUsing2TimesCoins = true;
                if (used != null && used.Effect == ConsumableStore.eEffect.X3Coins) WasUsing3TimesCoins = true;
            }
        }

        /// <summary>A career stat summed over single and multiplayer games of the mode.</summary>
        public float GetCareerStat(StatsTracker.eStatType type, bool isAuthentic)
        {
            float total = 0;
            // The type may appear in only one of the two tables, and a table that lacks it adds
            // nothing.
            foreach (bool isSinglePlayer in new[] { true, false })
            {
                int index = Array.IndexOf(UserStore.ModeCareerStatsType[isAuthentic ? 1 : 0][isSinglePlayer ? 1 : 0], type);
                if (index >= 0)
                {
                    total += CareerStats(isAuthentic, isSinglePlayer)[index];
                }
            }
            return total;
        }

        public float GetTotalPlayTime()
        {
            // Play time is the duration stat summed over both modes and both player counts.
            return GetCareerStat(StatsTracker.eStatType.GameDuration, true) + GetCareerStat(StatsTracker.eStatType.GameDuration, false);
        }
        #endregion

        #region Uniforms
        public bool OwnsUniform(UniformData uniform)
        {
            // Owned outright through a matching uniform, or through uniform shards when the
            // uniform's id is 0 or more.
            return uniform != null && (m_uniformsOwned.Any(u => u.Matches(uniform)) || (uniform.id >= 0 && ShardManager.Instance.IsItemOwned(ShardData.ShardType.Uniform, uniform.id)));
        }

        /// <summary>The player's default uniform; null until the CMS has loaded the uniforms (they are unlocked then, for every owned player).</summary>
        private static UniformData DefaultUniform(Player player)
        {
            return UniformDataManager.Instance.GetAllUniforms() == null ? null : UniformDataManager.Instance.GetDefaultUniformForPlayer(player);
        }

        public void UnlockDefaultUniformForPlayer(Player player)
        {
            UniformData uniform = DefaultUniform(player);
            // Matches keeps a uniform from being owned twice, and nothing is added before the
            // uniforms are loaded.
            if (uniform != null && !m_uniformsOwned.Any(u => u.Matches(uniform)))
            {
                m_uniformsOwned.Add(uniform);
            }
        }

        public void UnlockAllDefaultUniforms()
        {
            // Players owned through shards get their default uniform too.
            foreach (Player player in DatabaseManager.PlayerDb.GetPlayers().Where(p => OwnsPlayer(p.Id)))
            {
                UnlockDefaultUniformForPlayer(player);
            }
        }

        private UniformChoice ChoiceForPlayerUsed()
        {
            return m_uniformChoices.Find(c => c.PlayerId == PlayerUsed);
        }

        public UniformData GetActiveUniform()
        {
            UniformChoice choice = ChoiceForPlayerUsed();
            // A choice made only for the pant style has no uniform and falls back to the default.
            if (choice != null && choice.Uniform != null)
            {
                return choice.Uniform;
            }
            return DefaultUniform(DatabaseManager.PlayerDb.GetPlayer(PlayerUsed));
        }

        public void SetActiveUniform(UniformData uniform)
        {
            UniformChoice choice = ChoiceForPlayerUsed();
            if (choice == null)
            {
                // A new choice starts with full pants.
                m_uniformChoices.Add(new UniformChoice { PlayerId = PlayerUsed, Uniform = uniform, PantStyle = UniformData.PantStyle.Full });
            }
            else
            {
                choice.Uniform = uniform;
            }
        }

        public void SetActivePantStyle(UniformData.PantStyle pantStyle)
        {
            UniformChoice choice = ChoiceForPlayerUsed();
            if (choice == null)
            {
                // Choosing a pant style first leaves the uniform null, so the default is worn
                // until a uniform is set.
                m_uniformChoices.Add(new UniformChoice { PlayerId = PlayerUsed, PantStyle = pantStyle });
            }
            else
            {
                choice.PantStyle = pantStyle;
            }
        }

        public UniformData.PantStyle GetActivePantStyle()
        {
            UniformChoice choice = ChoiceForPlayerUsed();
            return choice == null ? UniformData.PantStyle.Full : choice.PantStyle;
        }

        public XElement SerializeUniformsToXml()
        {
            // Owned uniforms and Active choices go under one element, which the constructor
            // separates again by child name.
            return new XElement("Uniforms",
                m_uniformsOwned.Select(u => u.ToXml()),
                m_uniformChoices.Select(c => new XElement("Active", new XAttribute("playerId", c.PlayerId), new XAttribute("pants", c.PantStyle.ToString()), c.Uniform == null ? null : c.Uniform.ToXml())));
        }
        #endregion

        #region Season pass
        public SeasonProgress GetProgressForSeason(Season season)
        {
            // The progress is created on first request and kept, so even a lookup adds an entry to
            // the save.
            SeasonProgress progress = m_seasonProgress.Find(p => p.seasonId == season.id);
            if (progress == null)
            {
                progress = new SeasonProgress(season.id);
                m_seasonProgress.Add(progress);
            }
            return progress;
        }

        public SeasonProgress GetActiveSeasonProgress()
        {
            Season season = SeasonPassManager.GetActiveSeason();
            return season == null ? null : GetProgressForSeason(season);
        }

        public bool GameHasBeenCollected(int gameId)
        {
            return m_collectedGames.Any(g => g.gameId == gameId);
        }

        /// <summary>A game's home runs count once toward the active season; each milestone reached unlocks its rewards.</summary>
        public bool TryAddSeasonProgress(int points, int gameId)
        {
            Season season = SeasonPassManager.GetActiveSeason();
            // Each game id counts once while it is remembered.
            if (season == null || GameHasBeenCollected(gameId))
            {
                return false;
            }
            SeasonProgress progress = GetProgressForSeason(season);
            progress.AddProgress(points);
            // Every milestone whose threshold has been reached is marked, and
            // AddMilestoneIfNotExist keeps repeats out. Example: thresholds of 10, 25 and 50 with
            // a total of 30 mark milestones 0 and 1.
            for (int i = 0; i < season.rewardPath.Count; i++)
            {
                if (season.rewardPath[i].pointsNeeded <= progress.totalProgress)
                {
                    progress.AddMilestoneIfNotExist(i);
                }
            }
            // The game is remembered with its points and end time and is saved with the season
            // progress.
            m_collectedGames.Add(new CollectedGameReward { gameId = gameId, seasonPoints = points, gameEndTime = TimeUtil.Now() });
            return true;
        }

        public void UnlockSeasonPremium()
        {
            SeasonProgress progress = GetActiveSeasonProgress();
            if (progress != null) progress.UnlockPremium();
        }

        public void UnlockSeasonPremiumPlus()
        {
            SeasonProgress progress = GetActiveSeasonProgress();
            if (progress != null) progress.UnlockPremiumPlus();
        }

        public bool TryCollectFreeReward(SeasonPathMilestone milestone)
        {
            return TryCollectReward(milestone, false);
        }

        public bool TryCollectPremiumReward(SeasonPathMilestone milestone)
        {
            return TryCollectReward(milestone, true);
        }

        private bool TryCollectReward(SeasonPathMilestone milestone, bool premium)
        {
            Season season = SeasonPassManager.GetActiveSeason();
            if (season == null || milestone == null)
            {
                return false;
            }
            SeasonProgress progress = GetProgressForSeason(season);
            int index = season.GetIndexOfMilestone(milestone);
            // The progress records the collection first. Only when it accepts is the reward given
            // and the user saved.
            if (!(premium ? progress.TryCollectPremiumReward(index) : progress.TryCollectFreeReward(index)))
            {
                return false;
            }
            AwardSeasonReward(premium ? milestone.premiumReward : milestone.freeReward, season);
            SaveAllUserData();
            return true;
        }

        private void AwardSeasonReward(SeasonReward reward, Season season)
        {
            if (reward == null)
            {
                return;
            }
            switch (reward.rewardType)
            {
                case SeasonReward.RewardType.Coin:
                    Coins += reward.coins;
                    break;
                case SeasonReward.RewardType.MLBuck:
                    SeltaLor += reward.seltalor;
                    break;
                case SeasonReward.RewardType.Pack:
                    // Packs arrive as an inbox message to open, titled with the season's name.
                    InboxManager.Instance.AddPackMessage(reward.PackStrings().ToList(), season.name, "Your season pass reward is ready to open.");
                    break;
                case SeasonReward.RewardType.Shard:
                    ShardManager.Instance.AddShardsSilent(new ShardCardData { type = reward.shardType, id = reward.shardId, shards = reward.shards });
                    break;
                case SeasonReward.RewardType.Stadium:
                    RestoreStadium(reward.stadiumId);
                    break;
            }
        }

        public XElement SerializeSeasonProgressToXml()
        {
            return new XElement("SeasonProgress", m_seasonProgress.Select(p => p.SerializeToXML()), m_collectedGames.Select(g => g.SerializeToXML()));
        }
        #endregion

        #region Bundles, promo codes, market
        public void AddUnlockedBundle(TunableUnlockableBundle bundle)
        {
            // Only the first unlock of a bundle id is kept, and its unlock time is the unlock
            // period after now.
            if (!m_unlockedBundles.Any(b => b.Id == bundle.id))
            {
                m_unlockedBundles.Add(new UnlockedBundle { Id = bundle.id, Type = bundle.type, UnlockTime = TimeUtil.Now() + bundle.unlockPeriod });
            }
        }

        public void RedeemIAPBundle(TunableIAPBundle bundle)
        {
            Coins += bundle.Coins;
            SeltaLor += bundle.SeltaLor;
            // Unlike a promo code, redeeming a bundle does not save; the purchase is recorded with
            // its time.
            AddOwned(bundle.Players, bundle.Stadiums, bundle.Bats, bundle.Gloves, bundle.Cleats);
            if (bundle.Packs != null && bundle.Packs.Count > 0)
            {
                InboxManager.Instance.AddPackMessage(bundle.Packs, "BUNDLE", "The packs of your bundle are ready to open.");
            }
            m_bundlePurchases.Add(new BundlePurchase { Id = bundle.Id, Time = TimeUtil.Now() });
        }

        public void RedeemPromoCodeData(TunablePromoCode promoCode)
        {
            Coins += promoCode.Coins;
            SeltaLor += promoCode.SeltaLor;
            AddOwned(promoCode.Players, promoCode.Stadiums, promoCode.Bats, promoCode.Gloves, promoCode.Cleats);
            SaveAllUserData();
        }

        private void AddOwned(List<int> players, List<int> stadiums, List<int> bats, List<int> gloves, List<int> cleats)
        {
            // from and to are paired by position, so the two arrays must list the same kinds in
            // the same order.
            List<int>[] from = { players, stadiums, bats, gloves, cleats };
            List<int>[] to = { PlayersOwned, StadiumsOwned, BatsOwned, GlovesOwned, CleatsOwned };
            for (int i = 0; i < from.Length; i++)
            {
                if (from[i] != null)
                {
                    // Ids already owned and repeats within the grant are skipped.
                    to[i].AddRange(from[i].Where(id => !to[i].Contains(id)).Distinct());
                }
            }
            // Each granted player also gets their default uniform, once the uniforms are loaded.
            if (players != null)
            {
                foreach (int id in players)
                {
                    Player player = DatabaseManager.PlayerDb.GetPlayer(id);
                    if (player != null) UnlockDefaultUniformForPlayer(player);
                }
            }
        }

        public XElement SerializedBundlePurchases()
        {
            // Times are written with ToBinary, as the constructor reads them.
            return new XElement("BundlePurchases", m_bundlePurchases.Select(b => new XElement("Bundle", new XAttribute("id", b.Id), new XAttribute("time", b.Time.ToBinary()))));
        }

        public XElement SerializedUnlockedBundles()
        {
            return new XElement("UnlockedBundles", m_unlockedBundles.Select(b => new XElement("Bundle", new XAttribute("id", b.Id), new XAttribute("type", b.Type), new XAttribute("unlockTime", b.UnlockTime.ToBinary()))));
        }

        public XElement SerializedMarketCards()
        {
            // Returns a copy, so the caller cannot change this user's cards through it.
            return new XElement(m_marketCards);
        }
        #endregion

        #region Notifications and news
        public List<EventNotification> EventNotifications { get { return m_eventNotifications; } }
        public List<NewsEvent> NewsEvents { get { return m_newsEvents; } }

        public void AddEventNotification(EventNotification notification)
        {
            // Matches keeps equal notifications from being added twice.
            if (!m_eventNotifications.Any(n => n.Matches(notification)))
            {
                m_eventNotifications.Add(notification);
            }
        }

        public EventNotification GetEventNotificationByFireDate(DateTime fireDate)
        {
            // The first notification with exactly this fire date, or null.
            return m_eventNotifications.Find(n => n.fireDate == fireDate);
        }

        public void RemoveNotification(EventNotification notification)
        {
            m_eventNotifications.Remove(notification);
        }

        public XElement SerializedEventNotifications()
        {
            // The same validity filter as on reading, so invalid notifications are never written.
            return new XElement("EventNotifications", m_eventNotifications.Where(n => n.IsValid()).Select(n => n.ToXml()));
        }

        public void RemoveNewsEvent(NewsMetaData metaData)
        {
            // Removes every event whose metadata equals the given one.
            m_newsEvents.RemoveAll(e => e.m_metaData.Equals(metaData));
        }
        #endregion
    }
}
