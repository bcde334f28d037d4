/*
 * Keeps the player's card pack rewards. These are four timed slots filled by multiplayer
 * victories, a queue of at most two free "drip" packs refilled on a timer, and the daily login
 * reward streak. Slot changes are mirrored into a PackSlotViews found in the scene when one
 * exists, and most changes end with a save through DatabaseManager.UserDb. State round-trips
 * through ToXml and InitFromXml, and the timed slots can also be exchanged as JSON. InitFromXml
 * applies only once and then tops up the drip queue for time that has passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CYVERA.Analytics;
using ObjectPersistence;
using UnityEngine;

public class RewardManager
{
    private static RewardManager instance;
    /// <summary>
    /// Created on first access and shared from then on.
    /// </summary>
    public static RewardManager Instance {
        get {
            if (instance == null) {
                instance = new RewardManager();
            }
            return instance;
        }
    }

    private PackSlotViews slotViews;
    public PackSlotViews SlotViews {
        get {
            // The scene search repeats on every access while no PackSlotViews is found, so callers
            // check for null.
            if (slotViews == null) {
                slotViews = GameObject.FindObjectOfType<PackSlotViews>();
            }
            return slotViews;
        }
    }

    static readonly float DailyCheckMaxTime = 3600.0f;
    static float lastDailyCheckTime = -DailyCheckMaxTime * 2;

    //Victory Campaign
    private PackReward[] timedPacks = new PackReward[4];
    /// <summary>
    /// Returns the array itself. Each slot index 0 to 3 matches the packSlotIndex stored in the
    /// PackReward placed there.
    /// </summary>
    public PackReward[] TimedPacks { get { return timedPacks; } }

    //Daily Rewards
    DateTime nextFreePack;
    /// <summary>
    /// Oldest pack first; AddDripPack keeps it at no more than maxDripPackCount entries.
    /// </summary>
    private Queue<PackReward> dripPacks = new Queue<PackReward>();
    public Queue<PackReward> DripPacks { get { return dripPacks; } }

    public TimeSpan FreePackWaitTime { get { return CardPackManager.Instance.DripRewardTimeSpan; } }
    public DateTime NextFreePack { get { return this.nextFreePack; } }

    private const string TIMERS = "Timers";
    private const string DRIPS = "Drips";
    private const string NEXT_FREE_PACK = "NextFreePack";
    private const string PACK_REWARD = "PackReward";
    private const string DAILY_OBJECTIVE = "DailyObjective";
    public const string CARD_PACKS = "CardPacks";

    private bool initComplete = false;

    public float PercentWaitTimeRemaining()
    {
        // Fraction of the wait still left; for example, 1 hour left of a 4 hour wait gives 0.25.
        // The value goes negative once the free pack time has passed.
        return (float)(TimeToNextFreePack().TotalSeconds / FreePackWaitTime.TotalSeconds);
    }

    public PackReward ActiveTimer()
    {
        for (int i = 0; i < timedPacks.Length; i++) {
            // Returns the lowest-index slot whose timer is running; a filled slot whose timer has
            // not started is passed over.
            if (timedPacks[i] != null && timedPacks[i].TimerStarted && !timedPacks[i].TimerComplete) {
                return timedPacks[i];
            }
        }

        return null;
    }

    public void HandleSlotClick(int slotIndex)
    {
        // An out-of-range or empty slot shows a hint popup instead of acting.
        if (slotIndex < 0 || slotIndex >= timedPacks.Length || timedPacks[slotIndex] == null) {
            ModalPopup popup = PopupFactory.CreateModalPopup("Compete in the multiplayer tournament to earn card packs!", PopupButtons.OK);
            popup.GetResult((PopupResult result) =>
                            {
                                popup.Close();
                            });
            return;
        }

        PackReward selectedPack = timedPacks[slotIndex];
        PackReward activePack = this.ActiveTimer();
        // A finished pack opens at no cost; an unfinished one shows the unlock popup instead.
        if (selectedPack.TimerComplete) {
            TryOpenPack(selectedPack);
        } else {
            SlotViews.ShowPackUnlockPopup(selectedPack);
        }
    }

    public void TryOpenPack(PackReward pack)
    {
        PackData packData = CardPackManager.Instance.GetPackConfigByType(pack.packType, pack.packName);

        // Opening before the timer ends costs CostToUnlock SeltaLor. With too little SeltaLor, a
        // popup is shown and nothing changes.
        if (!pack.TimerComplete) {
            int cost = pack.CostToUnlock;
            if (cost > DatabaseManager.ActiveUser.SeltaLor) {
                ModalPopup popup = PopupFactory.CreateModalPopup("You don't have enough SeltaLor to unlock this pack early.", "Not Enough SeltaLor!", PopupButtons.OK);
                popup.GetResult((PopupResult result) =>
                    {
                        popup.Close();
                    });
                return;
            }
            DatabaseManager.ActiveUser.SeltaLor -= cost;

            AnalyticsManager.TrackOpenMultiplayerPackEarly(packData.PackName);
        }

        // The slot is freed before the pack opens, and the scheduled notification for this pack is
        // found by its timer end time.
        ClearRewardAtIndex(pack.packSlotIndex);
        PopupFactory.OpenCardPacks(packData.SerializedName, null);
        NotificationsManager.ClearEventNotificationByFireDate(pack.TimerEndTime);
        DatabaseManager.UserDb.SaveList();
        AnalyticsManager.TrackOpenMultiplayerPack(packData.PackName);
    }

    public void ClearRewardAtIndex(int index)
    {
        // Out-of-range and already empty indexes are ignored; the view slot is cleared before the
        // model slot.
        if (index >= 0 && index < timedPacks.Length) {
            if (timedPacks[index] != null) {
                SlotViews.ClearSlotAtIndex(index);
                timedPacks[index] = null;
            }
        }
    }

    public bool IsVictoryPackSlotAvailable()
    {
        return GetVictoryPackEmptySlotIndex() != -1;
    }

    private int GetVictoryPackEmptySlotIndex()
    {
        int returnIndex = -1;

        // Picks the lowest empty slot, or -1 when all four are taken.
        for (int i = 0; i < timedPacks.Length; i++) {
            if (timedPacks[i] == null) {
                returnIndex = i;
                break;
            }
        }

        return returnIndex;
    }

    public PackData AddMultiplayerVictoryPack()
    {
        PackData victoryPack = CardPackManager.Instance.GetVictoryPack();
        int victoryPackIndex = AddTimedPackReward(victoryPack);
        // Returns the config only when the pack was placed, so null means either no free slot or
        // no victory pack config.
        return victoryPackIndex >= 0 ? victoryPack : null;
    }

    public int AddTimedPackReward(PackData packConfigData)
    {
        int slotIndex = GetVictoryPackEmptySlotIndex();
        if (slotIndex < 0) {
            return -1;
        } else if (packConfigData == null) {
            return -1;
        }

        timedPacks[slotIndex] = PackReward.CreatePackReward(packConfigData, slotIndex);
        // The model slot is filled and saved even when no view is present.
        if (SlotViews != null) {
            SlotViews.AddReward(timedPacks[slotIndex]);
        }
        DatabaseManager.UserDb.SaveList();

        AnalyticsManager.TrackEarnMultiplayerPack(packConfigData.PackName);
        return slotIndex;
    }

    public bool AllTimedSlotsFull()
    {
        for (int i = 0; i < timedPacks.Length; i++) {
            if (timedPacks[i] == null) {
                return false;
            }
        }
        return true;
    }

    public TimeSpan TimeToNextFreePack()
    {
        // Negative once nextFreePack is in the past.
        return this.nextFreePack.Subtract(TimeUtil.Now());
    }

    bool DripPacksFull()
    {
        return dripPacks.Count >= RewardManager.maxDripPackCount;
    }

    void AddDripPack()
    {
        // Drip packs open at once: zero unlock length and no early-unlock cost.
        AddDripPack(new PackReward() {
            packType = CardPackManager.Instance.DripRewardPackType,
            unlockLength = TimeSpan.FromSeconds(0),
            earlyUnlockCost = 0,
            unlockStartTime = TimeUtil.Now(),
        });
    }

    void AddDripPack(PackReward reward)
    {
        // A pack offered while the queue is full is dropped without notice.
        if (dripPacks.Count < RewardManager.maxDripPackCount) {
            dripPacks.Enqueue(reward);
        }
    }

    const int maxDripPackCount = 2;

    public void SetUpOnboardingPack()
    {
        
    }

    public void ResetDripRewards()
    {
        dripPacks.Clear();
        AddDripPack();
    }

    public void UpdateDripRewards()
    {
        // Adds one pack for each elapsed wait period until the queue is full, advancing
        // nextFreePack each time. For example, with nextFreePack at 10:00, a 4 hour wait, the time
        // now 19:00 and an empty queue, packs are added for 10:00 and 14:00. nextFreePack becomes
        // 18:00 and the loop stops at two packs, leaving nextFreePack in the past until a pack is
        // opened.
        while (this.nextFreePack.CompareTo(TimeUtil.Now()) < 0 && !DripPacksFull()) {
            AddDripPack();
            this.nextFreePack = this.nextFreePack.Add(FreePackWaitTime);
        }
    }

    public void SetupOnboardingPack()
    {
        // Replaces the queue, discarding any drip packs already held, and starts the timer from
        // now.
        this.dripPacks = new Queue<PackReward>();
        AddDripPack(new PackReward() {
            packType = PackData.PackType.Rookie,
            unlockLength = TimeSpan.FromSeconds(0),
            earlyUnlockCost = 0,
            unlockStartTime = TimeUtil.Now(),
        });
        this.nextFreePack = TimeUtil.Now();
    }

    public void SetCrossboardPack()
    {
        // Also replaces the queue but keeps nextFreePack, so the following UpdateDripRewards can
        // add a second pack if that time has already passed.
        this.dripPacks = new Queue<PackReward>();
        AddDripPack(new PackReward() {
            packType = PackData.PackType.Veteran,
            unlockLength = TimeSpan.FromSeconds(0),
            earlyUnlockCost = 0,
            unlockStartTime = TimeUtil.Now(),
        });

        UpdateDripRewards();
    }

    #region Drip rewards

    public void OpenDripReward()
    {
        if (this.dripPacks.Count <= 0) {
            return;
        }

        // While the queue is full, UpdateDripRewards stops advancing nextFreePack, so opening from
        // a full queue restarts the wait from now. Below full, the running timer is kept.
        if (this.dripPacks.Count >= RewardManager.maxDripPackCount) {
            this.nextFreePack = TimeUtil.Now().Add(FreePackWaitTime);
        }

        PackReward reward = this.dripPacks.Dequeue();
        PackData packConfigData = CardPackManager.Instance.GetPackConfigByType(reward.packType, string.Empty);

        // The completion callback moves the tutorial or crossboard flow forward when that flow is
        // at its pack step.
        PopupFactory.OpenCardPacks(packConfigData.SerializedName, delegate {
            if (OnboardingFlowManager.Instance.IsInTutorialMode) {
                if (OnboardingFlowManager.Instance.TutorialState == Inventory.TutorialState.Pack) {
                    OnboardingFlowManager.Instance.FirstPackComplete();
                } else if (OnboardingFlowManager.Instance.CrossboardState == Inventory.CrossboardState.Pack) {
                    OnboardingFlowManager.Instance.CrossboardPackComplete();
                }
            }
        });

        AnalyticsManager.TrackOpenDripPack();
        DatabaseManager.UserDb.SaveList();
    }

    public void ShowPackReward(PackData.PackType packType, string packName = "", Action onComplete = null)
    {
        PackData data = CardPackManager.Instance.GetPackConfigByType(packType, packName);
        PopupFactory.OpenCardPacks(data.SerializedName, onComplete);
    }

    public void ShowTournamentReward(TournamentReward reward)
    {
        PackData data = CardPackManager.Instance.GetPackConfigByType(reward.PackType, reward.PackName);
        List<string> packNames = new List<string>();
        // Opens the same pack reward.Count times; a count of 3 queues three copies of one pack
        // name.
        for (int i = 0; i < reward.Count; i++) {
            packNames.Add(data.SerializedName);
        }

        PopupFactory.OpenCardPacks(packNames);
    }

    public void ShowDailyRewardPacks(TunableReward reward, Action completeCallback)
    {
        PackData data = CardPackManager.Instance.GetPackConfigByType(reward.packType, reward.packName);
        List<string> packNames = new List<string>();
        // Same pattern as tournament rewards, using reward.Amount copies.
        for (int i = 0; i < reward.Amount; i++) {
            packNames.Add(data.SerializedName);
        }

        PopupFactory.OpenCardPacks(packNames, completeCallback);
    }

    public TimeSpan TimeToNextDailyReward()
    {
        DateTime now = TimeUtil.Now();
        DateTime lastDailyLogin = DatabaseManager.ActiveUser.LastCheckinTime;
        // Midnight at the start of the current day, by TimeUtil.Now.
        DateTime midnight = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
        DateTime nextMidnight = midnight.AddDays(1);
        // For example, with the time now 15:00 and the last check-in at 09:00 today, the wait is 9
        // hours. A last check-in on any earlier day gives zero, meaning the reward is available.
        if (lastDailyLogin <= midnight) { //before midnight on current day
            return TimeSpan.FromSeconds(0); //Earned
        } else { //after midnight. Return time between now and next midnight
            return nextMidnight.Subtract(now);
        }
    }

    public void CheckDailyRewards(Action completeCallback)
    {

        TimeSpan timeTilNext = TimeToNextDailyReward();
        bool FreeToRedeem = false;

        // With time still to wait, the callback runs at once and nothing else changes.
        if (timeTilNext.TotalMilliseconds > 0 && !FreeToRedeem) {
            if (completeCallback != null) {
                completeCallback.Invoke();
            }
        } else {
            // The streak restarts at 0 once every reward in the table has been claimed, or when
            // the last check-in was before yesterday's midnight. For example, on Wednesday a last
            // check-in on Monday evening resets it.
            if (DatabaseManager.ActiveUser.ConsecutiveDaysCount >= DatabaseManager.TunableDB.TunableData.DailyReward.Count
                || DatabaseManager.ActiveUser.LastCheckinTime < TimeUtil.Now().Date.AddDays(-1)) { //a missed day breaks the streak
                DatabaseManager.ActiveUser.ConsecutiveDaysCount = 0;
            }

            DatabaseManager.ActiveUser.LastCheckinTime = TimeUtil.Now();
            // The popup gets the count before the increment, so the count serves as a zero-based
            // index into the DailyReward table.
            ShowDailyRewardPopup(DatabaseManager.ActiveUser.ConsecutiveDaysCount, completeCallback);
            DatabaseManager.ActiveUser.ConsecutiveDaysCount++;

            DatabaseManager.UserDb.SaveList();
        }
    }

    public void ShowDailyRewardPopup(int numberOfDays, Action completeCallback)
    {
        // For example, with 7 rewards a count of 9 becomes index 6.
        if (numberOfDays >= DatabaseManager.TunableDB.TunableData.DailyReward.Count) {
            //If they've logged in more than the amount of rewards available, use the last reward
            numberOfDays = DatabaseManager.TunableDB.TunableData.DailyReward.Count - 1;
        }
        TunableReward dailyReward = DatabaseManager.TunableDB.TunableData.DailyReward[numberOfDays];

        DailyRewardPopup popup = PopupFactory.CreateDailyRewardPopup(numberOfDays);

        popup.GetResult((PopupResult result) =>
               {
                   // Rewards are granted only on OK. Any other result grants nothing, and this
                   // method then never runs the callback.
                   if (result == PopupResult.OK) {
                       popup.Close();

                       string sendType = string.Empty;
                       if (dailyReward.Type == DerbyReward.eType.Coins) {
                           DatabaseManager.ActiveUser.Coins += dailyReward.Amount;
                           SendDailyRewardTrackingEvent(dailyReward, "Coins");
                           if (completeCallback != null) {
                               completeCallback.Invoke();
                           }
                       } else if (dailyReward.Type == DerbyReward.eType.SeltaLor) {
                           DatabaseManager.ActiveUser.IncrementSeltaLor(dailyReward.Amount);
                           SendDailyRewardTrackingEvent(dailyReward, "SeltaLor");
                           if (completeCallback != null) {
                               completeCallback.Invoke();
                           }
                       } else if (dailyReward.Type == DerbyReward.eType.Boost) {
                           AwardBoost(dailyReward);
                           SendDailyRewardTrackingEvent(dailyReward, "Boost");
                           if (completeCallback != null) {
                               completeCallback.Invoke();
                           }
                       } else if (dailyReward.Type == DerbyReward.eType.Pack) {
                           // For packs, the callback is handed on to the pack opening rather than
                           // run here.
                           RewardManager.Instance.ShowDailyRewardPacks(dailyReward, completeCallback);
                           SendDailyRewardTrackingEvent(dailyReward, "Pack");
                       }

                       // The check-in time is written again here, after the reward has been
                       // granted.
                       DatabaseManager.ActiveUser.LastCheckinTime = TimeUtil.Now().ToUniversalTime();
                       DatabaseManager.UserDb.SaveList();

                       if (DerbyNetwork.Instance.HasInternetConnection()) {
                           DerbyNetwork.Instance.UpdateUserTrackerData();
                       }
                   }
               });
    }

    private void SendDailyRewardTrackingEvent(TunableReward dailyReward, string rewardType)
    {
        var datadict = new Dictionary<string, object> {
            { EventNames.DailyReward_Streak, DatabaseManager.ActiveUser.ConsecutiveDaysCount.ToString()},//If this is the first day the streak will be 0
            { EventNames.DailyReward_RewardType, rewardType},
            { EventNames.DailyReward_Reward_Value, dailyReward.Amount.ToString() },
        };

        AnalyticsManager.Track(EventNames.DailyReward, datadict);
    }

    private void AwardBoost(TunableReward reward)
    {
        IConsumable gift = DatabaseManager.ConsumableDb.GetConsumable(reward.Boost);

        // An unknown boost id grants nothing.
        if (gift == null) {
            return;
        }
        // Amounts of 1 or less use the single-item overload.
        if (reward.Amount > 1) {
            DatabaseManager.ActiveUser.AddConsumable(gift.Id, reward.Amount);
        } else {
            DatabaseManager.ActiveUser.AddConsumable(gift.Id);
        }


    }

    #endregion

    #region Serialization

    public XElement ToXml()
    {
        // CardPacks holds three parts. Timers has one entry per slot, with null passed for empty
        // slots so that positions line up with slot indexes. Drips follows in queue order, and
        // NextFreePack is stored as text.
        XElement packElement = new XElement(CARD_PACKS);

        XElement timerElement = new XElement(TIMERS);
        for (int i = 0; i < timedPacks.Length; i++) {
            timerElement.Add(PackReward.SerializeToXML(timedPacks[i], PACK_REWARD));
        }
        packElement.Add(timerElement);

        XElement dripElement = new XElement(DRIPS);
        PackReward[] drips = dripPacks.ToArray();
        for (int i = 0; i < drips.Length; i++) {
            dripElement.Add(PackReward.SerializeToXML(drips[i], PACK_REWARD));
        }
        packElement.Add(dripElement);

        packElement.Add(new XElement(NEXT_FREE_PACK, nextFreePack.ToString()));

        return packElement;
    }

    public void InitFromXml(XElement xmlElement)
    {
        // Applies only on the first call that has a non-null element; later calls are ignored.
        if (!initComplete && xmlElement != null) {
            XElement timerElement = xmlElement.Element(TIMERS);

            if (timerElement != null) {
                var timers = timerElement.Elements(PACK_REWARD);
                int i = 0;
                foreach (XElement t in timers) {
                    if (i < timedPacks.Length) {
                        // Slots are filled by position; entries beyond the fourth are skipped.
                        timedPacks[i] = PackReward.DeserializeFromXmlAtIndex(t, i);
                    }
                    i++;
                }
            }

            var dripElement = xmlElement.Element(DRIPS);
            if (dripElement != null) {
                var drips = dripElement.Elements(PACK_REWARD);
                foreach (XElement d in drips) {
                    // Loads through AddDripPack, so no more than two packs load, and they are
                    // appended to whatever the queue already holds.
                    this.AddDripPack(PackReward.DeserializeFromXmlAtIndex(d, 0));
                }
            }

            XElement nextTime = xmlElement.Element(NEXT_FREE_PACK);
            // A missing, unparsable or MinValue time falls back to the onboarding pack, which also
            // replaces any drips loaded above.
            if (nextTime == null || !DateTime.TryParse(nextTime.Value, out this.nextFreePack) || this.nextFreePack == DateTime.MinValue) {
                SetupOnboardingPack();
            }

            // Catches up on drip packs earned while no session was running.
            UpdateDripRewards();

            initComplete = true;
        }
    }

    #endregion

    #region Utility Methods

    public string TimedPackListString()
    {
        // Only filled slots are written; each pack carries its own packSlotIndex for reloading.
        TimedPackList packList = new TimedPackList(this.timedPacks);
        return packList.ToJson();
    }

    public void SetTimedPacksFromJson(string jsonString)
    {
        TimedPackList packList = TimedPackList.FromJson(jsonString);
        if (packList != null) {
            // Starts from four empty slots and places each pack at its packSlotIndex. Out-of-range
            // indexes are dropped, and a later pack with the same index overwrites an earlier one.
            // If parsing yields null, the current slots are kept.
            timedPacks = new PackReward[4];

            foreach (PackReward pack in packList.packs) {
                pack.UpdateTimeStampsFromDataStrings();
                if (pack.packSlotIndex >= 0 && pack.packSlotIndex < 4) {
                    timedPacks[pack.packSlotIndex] = pack;
                }
            }
        }

        // The view is refreshed whether or not new slots were loaded.
        if (SlotViews != null) {
            SlotViews.Refresh();
        }
    }

    /// <summary>
    /// Gives JsonUtility an object that holds the list of filled slots.
    /// </summary>
    [Serializable]
    public class TimedPackList
    {
        public List<PackReward> packs;

        public TimedPackList()
        {
        }

        public TimedPackList(PackReward[] packArray)
        {
            this.packs = new List<PackReward>();
            foreach (PackReward pack in packArray) {
                // Empty slots are skipped, so the list can hold fewer than four packs.
                if (pack != null) {
                    packs.Add(pack);
                }
            }
        }

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }

        public static TimedPackList FromJson(string json)
        {
            return JsonUtility.FromJson<TimedPackList>(json);
        }
    }
    #endregion

}
