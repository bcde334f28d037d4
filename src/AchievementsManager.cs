/*
 * Turns game events into achievement progress and shows newly unlocked achievements. Each Evaluate
 * method updates the achievements whose ID prefix matches a kind, then saves the database. An
 * achievement that reaches its goal is queued. CheckNewAchievements later takes the queued ones
 * one at a time, pays their reward and shows a popup before calling back.
 */
using System;
using System.Collections.Generic;
using ObjectPersistence;
using UnityEngine;

public class AchievementsManager
{
    public const string GAMES_PLAYED = "GamesPlayed";
    public const string DAYS_PLAYED = "DaysPlayed";
    public const string UNIQUE_BOOSTS = "UniqueBoosts";
    public const string PURCHASE = "Purchase";
    public const string MULTIPLAYER_WINS = "MultiplayerWins";
    public const string MULTIPLAYER_STREAK = "MultiplayerStreak";

    private static AchievementsManager instance;
    public static AchievementsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AchievementsManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// When false, CheckNewAchievements calls back at once and leaves the queue untouched.
    /// </summary>
    public bool AllowNotifications = true;

    private AchievementsDB m_achievementsDB;
    private Queue<AchievementDataGroup> m_newAchievements = new Queue<AchievementDataGroup>();

    private AchievementsDB DB
    {
        get
        {
            // The database is cached once found. While none exists, each access searches the scene
            // again.
            if (m_achievementsDB == null)
            {
                m_achievementsDB = UnityEngine.Object.FindObjectOfType<AchievementsDB>();
            }
            return m_achievementsDB;
        }
    }

    public void Init()
    {
        m_achievementsDB = UnityEngine.Object.FindObjectOfType<AchievementsDB>();
    }

    public void CheckForAchievementsDBInitValues()
    {
        if (DB != null && DB.InitializeValues)
        {
            // The flag is cleared and saved, so this takes effect once per database.
            DB.InitializeValues = false;
            DB.Save();
        }
    }

    public void EvaluateGameStarted()
    {
        if (DB == null)
        {
            return;
        }

        DateTime today = TimeUtil.Now().Date;
        if (DB.LastDatePlayed.Date != today)
        {
            // If the last play was yesterday, the streak grows by one. After a longer gap it
            // restarts at 1. A second game on the same day leaves it unchanged.
            DB.ConsecutiveDaysPlayed = DB.LastDatePlayed.Date == today.AddDays(-1) ? DB.ConsecutiveDaysPlayed + 1 : 1;
            DB.LastDatePlayed = today;
        }

        AddProgress(GAMES_PLAYED, 1);
        // SetProgress keeps the larger value, so a new shorter streak never lowers progress
        // already earned.
        SetProgress(DAYS_PLAYED, DB.ConsecutiveDaysPlayed);
        DB.Save();
    }

    public void EvaluateConsumableUsed(int consumableId)
    {
        if (DB != null && DB.IsConsumableUsedUnique(consumableId))
        {
            AddProgress(UNIQUE_BOOSTS, 1);
            DB.Save();
        }
    }

    public void EvaluatePurchaseEquipment(EquipmentStore.eEquipmentType equipmentType)
    {
        if (DB != null)
        {
            // Concatenation appends the enum member's name, giving one kind per equipment type.
            AddProgress(PURCHASE + equipmentType, 1);
            DB.Save();
        }
    }

    public void EvaluateMultiplayerGameResultsFE(bool victory)
    {
        if (DB == null)
        {
            return;
        }

        // A loss resets the streak to 0. Only a win adds progress.
        DB.MultiplayerWinStreak = victory ? DB.MultiplayerWinStreak + 1 : 0;
        if (victory)
        {
            AddProgress(MULTIPLAYER_WINS, 1);
            SetProgress(MULTIPLAYER_STREAK, DB.MultiplayerWinStreak);
        }
        DB.Save();
    }

    // Shows each achievement unlocked since the last check, then calls back.
    public void CheckNewAchievements(Action callback)
    {
        if (!AllowNotifications || m_newAchievements.Count == 0)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        // Collect runs before the popup, so the reward is paid even if the popup is never
        // answered.
        AchievementDataGroup achievement = m_newAchievements.Dequeue();
        Collect(achievement);
        ModalPopup popup = PopupFactory.CreateModalPopup(achievement.Description, "Achievement Unlocked: " + achievement.Title, PopupButtons.OK);
        popup.GetResult((PopupResult result) =>
        {
            popup.Close();
            // Recursing after Close shows the next queued achievement only once the previous one
            // is dismissed. The callback runs when the queue is empty.
            CheckNewAchievements(callback);
        });
    }

    // An unlocked achievement pays its reward once, by its type, and is saved collected.
    private void Collect(AchievementDataGroup achievement)
    {
        // The Collected flag makes a second call for the same achievement pay nothing.
        if (achievement.Collected)
        {
            return;
        }

        // Reward types other than Coins and SeltaLor are only marked collected.
        if (achievement.RewardType == DerbyReward.eType.Coins)
        {
            DatabaseManager.ActiveUser.Coins += achievement.Reward;
        }
        else if (achievement.RewardType == DerbyReward.eType.SeltaLor)
        {
            DatabaseManager.ActiveUser.SeltaLor += achievement.Reward;
        }
        achievement.Collected = true;
        DB.Save();
        DatabaseManager.UserDb.SaveList();
    }

    private void AddProgress(string kind, float amount)
    {
        Evaluate(kind, achievement => achievement.CurrentStep + amount);
    }

    private void SetProgress(string kind, float value)
    {
        Evaluate(kind, achievement => Math.Max(achievement.CurrentStep, value));
    }

    private void Evaluate(string kind, Func<AchievementDataGroup, float> nextStep)
    {
        foreach (AchievementDataGroup achievement in DB.GetAllAchievements())
        {
            // Only the part of the ID before the first '_' is compared, so an ID such as
            // "GamesPlayed_10" counts as GamesPlayed. Unlocked achievements are skipped, so each
            // is queued at most once.
            if (achievement.Unlocked || achievement.ID.Split('_')[0] != kind)
            {
                continue;
            }

            achievement.CurrentStep = nextStep(achievement);
            // A non-incremental achievement unlocks on its first update. An incremental one
            // unlocks when the step reaches Steps, for example 9 + 1 against 10.
            if (!achievement.Incremental || achievement.CurrentStep >= achievement.Steps)
            {
                achievement.Unlocked = true;
                achievement.NewFeedback = true;
                m_newAchievements.Enqueue(achievement);
                Debug.Log("Achievement unlocked: " + achievement.ID);
            }
        }
    }
}
