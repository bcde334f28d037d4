/*
 * Tracks a player's daily and series objectives: it loads objective, series-reward and tutorial
 * configuration from XML, holds the player's active progress, advances that progress from gameplay
 * events and pays out rewards when progress is collected. Init(xml) must run first, because
 * InitUserObjectives returns early and UpdateObjectiveConfiguration does nothing until both
 * objective pools are non-empty. User state then arrives through InitUserObjectives (XML) or
 * ParseFromSFSString (JSON), and each path ends by rebinding progress to configuration, refreshing
 * the daily set and catching up skips. Event methods such as MarkHomeRunHit first refresh the
 * daily set, then pick active progress by category, filter it with the matcher helpers and call
 * AddProgress. Collection methods credit coins, the SeltaLor currency, XP and series-reward
 * progress, then persist through DatabaseManager.UserDb.SaveList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using System.Xml.Linq;
using System.Linq.Expressions;
using Sfs2X.Entities.Data;
using CYVERA.Analytics;

namespace ObjectPersistence
{
    public class ObjectivesManager
    {
        /// <summary>
        /// Element and attribute names shared by the configuration parser, the user-state XML and
        /// the SFS keys; "DailyObjectives", "SeriesObjectives" and "Objective" appear in both the
        /// configuration and the saved user state.
        /// </summary>
        public static readonly string OBJECTIVE_ELEMENT = "Objective";
        public static readonly string DAILY_OBJECTIVES_ELEMENT = "DailyObjectives";
        public static readonly string SERIES_OBJECTIVES_ELEMENT = "SeriesObjectives";

        public static readonly string OBJECTIVES_ELEMENT = "Objectives";
        public static readonly string XP_ELEMENT = "XP";
        public static readonly string ACTIVE_SERIES_ELEMENT = "ActiveSeries";
        public static readonly string NEXT_OBJECTIVE_INDEX = "nextObjectiveIndex";

        public static readonly string EXPIRATION_ATTRIBUTE = "expiration";
        public static readonly string COLLECTED = "collected";
        public static readonly string SKIPS_ATTRIBUTE = "skips";
        public static readonly string NEXT_SKIP_ATTRIBUTE = "nextSkip";


        /// <summary>
        /// Created on first access to Instance and reused after that.
        /// </summary>
        private static ObjectivesManager instance;

        /// <summary>
        /// Configured pools of daily and series objectives, in document order; Init replaces them,
        /// and any order-based selection follows that order.
        /// </summary>
        private List<Objective> m_allDailyObjectives = new List<Objective>();
        private List<Objective> m_allSeriesObjectives = new List<Objective>();

        /// <summary>
        /// The series reward the player is filling; collected series objectives and the daily bonus
        /// add to its progress, and TryCollectActiveSeries advances it to the next reward for the
        /// player's level.
        /// </summary>
        private SeriesReward m_activeSeriesReward;

        /// <summary>
        /// Active progress entries; each holds an objective id plus a resolved Objective that
        /// UpdateObjectiveConfiguration rebinds whenever configuration reloads.
        /// </summary>
        private List<UserObjectiveProgress> m_activeDailyObjectives = new List<UserObjectiveProgress>();
        private List<UserObjectiveProgress> m_activeSeriesObjectives = new List<UserObjectiveProgress>();
        /// <summary>
        /// Round-robin cursor into m_allSeriesObjectives for the next replacement objective; it is
        /// persisted so the rotation continues across sessions.
        /// </summary>
        private int m_nextSeriesObjectiveIndex;
        private int m_maxActiveSeriesObjectives;
        private List<SeriesReward> m_allSeriesRewards = new List<SeriesReward>();

        /// <summary>
        /// Skip settings; Init overwrites the cap and the wait time when the configuration has a
        /// SeriesObjectives element, so these field defaults only hold if it does not.
        /// </summary>
        private int m_maxSeriesSkips = 2;
        private int m_skipsRemaining;
        /// <summary>
        /// When the next skip is regained; MinValue lets UpdateSkips refill at once, and MaxValue
        /// means the timer is stopped because skips are at the cap.
        /// </summary>
        private DateTime m_nextSkip = DateTime.MinValue;
        private TimeSpan m_skipWaitTime = TimeSpan.FromHours(4);

        private int xp;
        /// <summary>
        /// Local time at which the current daily set expires; MinValue counts as already expired,
        /// so the first update builds a fresh set.
        /// </summary>
        private DateTime m_dailyObjectivesExpiration = DateTime.MinValue;
        public TimeSpan DailyObjectiveTimeLength = TimeSpan.FromDays(1);
        /// <summary>
        /// True once the whole-set daily bonus has been claimed; ClearAndRefillDailyObjectives
        /// resets it.
        /// </summary>
        private bool m_dailyObjectivesCollected = false;

        /// <summary>
        /// Bonus paid by TryCollectAllDailyObjectives for finishing the whole daily set, read from
        /// attributes on the configuration's DailyObjectives element.
        /// </summary>
        private int m_dailyRewardTotalValue;
        private int m_dailyRewardTotalMlbuckReward;
        private int m_dailyRewardTotalCoinReward;

        /// <summary>
        /// Each entry is a two-element array of title then message, taken from the configuration's
        /// tutorial section.
        /// </summary>
        private List<string[]> m_objectiveTutorialMessages = new List<string[]>();

        public ObjectivesManager()
        {

        }

        /// <summary>
        /// Lazily creates the shared manager on first access; the rest of the program reaches this
        /// state through it.
        /// </summary>
        public static ObjectivesManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ObjectivesManager();
                }
                return instance;
            }
        }

        public List<Objective> AllDailyObjectives
        {
            get { return m_allDailyObjectives; }
        }

        public List<Objective> AllSeriesObjectives
        {
            get { return m_allSeriesObjectives; }
        }

        /// <summary>
        /// Experience earned from collected series objectives and the daily bonus; it is persisted
        /// in both the XML and the SFS state.
        /// </summary>
        public int XP
        {
            get
            {
                return xp;
            }
        }

        public int DailyRewardTotalValue
        {
            get { return m_dailyRewardTotalValue; }
        }

        public int DailyRewardTotalMlbuckReward
        {
            get { return m_dailyRewardTotalMlbuckReward; }
        }

        public int DailyRewardTotalCoinReward
        {
            get { return m_dailyRewardTotalCoinReward; }
        }

        /// <summary>
        /// Negative once the expiration has passed; the value does not trigger a refresh by itself.
        /// </summary>
        public TimeSpan DailyObjectiveTimeRemaining()
        {
            return m_dailyObjectivesExpiration.Subtract(TimeUtil.Now());
        }

        /// <summary>
        /// Inclusive level range in configuration order; a reward with minimum 1 and maximum 10 is
        /// included at level 10 but not at level 11.
        /// </summary>
        private List<SeriesReward> GetSeriesRewardsForLevel(int level)
        {
            return (from reward in m_allSeriesRewards
                    where (reward.minimumLevel <= level && reward.maximumLevel >= level)
                    select reward).ToList();
        }

        /// <summary>
        /// Position of the active reward within the rewards valid for the current level, or -1 when
        /// there is no active reward or it is not in that list.
        /// </summary>
        private int IndexOfCurrentSeries()
        {
            if (m_activeSeriesReward == null || m_allSeriesRewards == null)
            {
                return -1;
            }
            List<SeriesReward> validSeriesLevel = GetSeriesRewardsForLevel(LevelManager.Instance.CurrentLevel);
            return validSeriesLevel.Contains(m_activeSeriesReward) ? validSeriesLevel.IndexOf(m_activeSeriesReward) : -1;
        }

        /// <summary>
        /// Cycles through the rewards for the current level, matched by id: with valid rewards [A,
        /// B, C], current B yields C and current C wraps to A, while a null current or one not
        /// valid at this level yields A. It returns a new SeriesReward carrying only the id (null
        /// when no reward fits the level), so callers must fill in its values from configuration.
        /// </summary>
        private SeriesReward GetNextAvailableSeriesReward(SeriesReward currentReward)
        {
            List<SeriesReward> validSeriesLevel = GetSeriesRewardsForLevel(LevelManager.Instance.CurrentLevel);
           SeriesReward actualRewardForLevel = currentReward == null ? null : validSeriesLevel.FirstOrDefault(reward => reward.id == currentReward.id);
            SeriesReward nextReward = new SeriesReward();
            if (validSeriesLevel.Count == 0)
            {
                return null;
            }
            if (currentReward == null || actualRewardForLevel == null)
            {
                nextReward.id = validSeriesLevel[0].id;
            }
            else
            {
                int indexOfCurrent = validSeriesLevel.IndexOf(actualRewardForLevel) + 1;
                if (indexOfCurrent >= validSeriesLevel.Count)
                {
                    indexOfCurrent = 0;
                }
                nextReward.id = validSeriesLevel[indexOfCurrent].id;
            }
            return nextReward;
        }

        /// <summary>
        /// Copies configured values for the active reward's id onto the held instance; nothing
        /// changes when the id is not configured.
        /// </summary>
        private void UpdateCurrentSeriesRewardFromConfiguration()
        {
            if (m_activeSeriesReward == null)
            {
                return;
            }
            SeriesReward modifiedSeries =  GetSeriesRewardById(m_activeSeriesReward.id);
            if (modifiedSeries != null)
            {
                m_activeSeriesReward.UpdateValues(modifiedSeries);
            }
        }

        /// <summary>
        /// Both pools must have at least one objective before any user state can be built.
        /// </summary>
        private bool ObjectivesNotInitialized()
        {
            return m_allDailyObjectives == null || m_allDailyObjectives.Count == 0 || m_allSeriesObjectives == null || m_allSeriesObjectives.Count == 0;
        }

        public SeriesReward GetSeriesRewardById(string id)
        {
            return m_allSeriesRewards.FirstOrDefault(reward => reward.id == id);
        }

        /// <summary>
        /// Pays out only once progress has reached the goal; progress above the goal carries over
        /// to the next reward. For example, progress 120 against goal 100 opens the reward's card
        /// packs and starts the next reward at 20.
        /// </summary>
        public void TryCollectActiveSeries(Action callback = null)
        {
            if (m_activeSeriesReward.progress >= m_activeSeriesReward.goal)
            {
                List<string> rewardAsCardPackNames = new List<string>(m_activeSeriesReward.rewards);
                PopupFactory.OpenCardPacks(rewardAsCardPackNames, callback);
                TrackSeriesCollect(m_activeSeriesReward.id);
                //overflow progress
                int overFlow = m_activeSeriesReward.progress - m_activeSeriesReward.goal;
                // The next reward holds only an id, so the configuration update must run before
                // the carried progress is assigned.
                m_activeSeriesReward = GetNextAvailableSeriesReward(m_activeSeriesReward);
                UpdateCurrentSeriesRewardFromConfiguration();
                // Assigned after UpdateValues so the carried overflow is the final progress value.
                m_activeSeriesReward.progress = overFlow;
                DatabaseManager.UserDb.SaveList();
            }
        }

        public SeriesReward GetActiveSeriesReward()
        {
            return m_activeSeriesReward;
        }

        public List<UserObjectiveProgress> GetActiveDailyObjectives()
        {
            return m_activeDailyObjectives;
        }

        public int CompleteDailyObjectiveCount()
        {
            // Counts collected daily entries; since collection requires completion, these are
            // finished and claimed.
            return m_activeDailyObjectives.Count(obj => obj.collected);
        }

        public List<UserObjectiveProgress> GetActiveSeriesObjectives()
        {
            return m_activeSeriesObjectives;
        }

        /// <summary>
        /// True when any single objective awaits collection, when the daily bonus is ready, or when
        /// the active series reward reports at least full completion; each is a reward the player
        /// can claim now.
        /// </summary>
        public bool HasUncollectedObjectives()
        {
            foreach (UserObjectiveProgress obj in m_activeDailyObjectives)
            {
                if (obj.complete && !obj.collected)
                {
                    return true;
                }
            }

            foreach (UserObjectiveProgress obj in m_activeSeriesObjectives)
            {
                if (obj.complete && !obj.collected)
                {
                    return true;
                }
            }

            if (DailyObjectiveCollectReady())
            {
                return true;
            }

            if (m_activeSeriesReward.PercentComplete() >= 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each constraint is skipped when it holds its wildcard value: a negative player id, team
        /// or year, an empty league or division, or Unknown rarity. Rarity is compared to the
        /// player only when the objective's card type is Player.
        /// </summary>
        private bool ObjectiveMatchesPlayer(Objective obj, Player playerData)
        {
            if (obj.playerId >= 0 && obj.playerId != playerData.Id)
            {
                return false;
            }

            if (obj.playerTeam >= 0 && obj.playerTeam != playerData.Team.Id)
            {
                return false;
            }

            if (obj.year >= 0 && obj.year != playerData.AllStarGame)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(obj.playerLeague))
            {
                if (obj.playerLeague != playerData.Team.League.ToString())
                {
                    return false;
                }
            }

            if (!string.IsNullOrEmpty(obj.playerDivision))
            {
                if (obj.playerDivision != playerData.Team.Division) 
                {
                    return false;
                }
            }

            if (obj.cardType == ShardData.ShardType.Player)
            {
                if (obj.rarity != ShardData.RarityType.Unknown && obj.rarity != playerData.Rarity)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// An equipment type of None places no constraint; otherwise one matching item among the
        /// active bat, glove and cleat is enough.
        /// </summary>
        private bool EquipmentCheck(Objective obj)
        {
            if (obj.equipmentType == EquipmentStore.eEquipmentType.None)
            {
                return true;
            }

            IEquipment bat = DatabaseManager.EquipmentDb.GetBat(DatabaseManager.ActiveUser.ActiveBat);
            IEquipment glove = DatabaseManager.EquipmentDb.GetGlove(DatabaseManager.ActiveUser.ActiveGlove);
            IEquipment cleat = DatabaseManager.EquipmentDb.GetCleat(DatabaseManager.ActiveUser.ActiveCleat);

            if (ObjectiveMatchesEquipment(obj, bat))
            {
                return true;
            }

            if (ObjectiveMatchesEquipment(obj, glove))
            {
                return true;
            }

            if (ObjectiveMatchesEquipment(obj, cleat))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Type Any skips the type and id checks, but a set rarity still applies; for example, Any
        /// with a required rarity passes when one equipped item has that rarity. A negative
        /// equipment id accepts any item of the required type.
        /// </summary>
        private bool ObjectiveMatchesEquipment(Objective obj, IEquipment eq)
        {
            if (eq == null)
            {
                return false;
            }

            if (obj.equipmentType != EquipmentStore.eEquipmentType.Any)
            {
                if (eq == null || obj.equipmentType != eq.Type)
                {
                    return false;
                }

                if (obj.equipmentId >= 0)
                {
                    if (eq == null || obj.equipmentId != eq.Id)
                    {
                        return false;
                    }
                }
            }

            if (obj.rarity != ShardData.RarityType.Unknown)
            {
                if (eq == null || obj.rarity != eq.Rarity) 
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A negative consumable id places no constraint; otherwise the passive or the active
        /// consumable used must carry that id.
        /// </summary>
        private bool ConsumableCheck(Objective obj)
        {
            if (obj.consumableId < 0)
            {
                return true;
            }
            if (ObjectiveMatchesConsumable(obj, DatabaseManager.ActiveUser.PassiveConsumableUsed))
            {
                return true;
            }
            if (ObjectiveMatchesConsumable(obj, DatabaseManager.ActiveUser.ActiveConsumableUsed))
            {
                return true;
            }
            return false;
        }

        private bool ObjectiveMatchesConsumable(Objective obj, IConsumable consumable)
        {
            if (obj.consumableId >= 0)
            {
                if (consumable == null || consumable.Id != obj.consumableId)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// NONE places no constraint; otherwise the objective's target must appear among the
        /// targets hit, and a null list never matches.
        /// </summary>
        private bool TargetCheck(Objective obj, List<ArcadeObjectivesManager.BallHitObject> targets)
        {
            if (obj.hitTarget == ArcadeObjectivesManager.BallHitObject.NONE)
            {
                return true;
            }

            if (targets == null)
            {
                return false;
            }

            foreach (ArcadeObjectivesManager.BallHitObject target in targets)
            {
                if (target == obj.hitTarget)
                {
                    return true;
                }
            }
            return false;
        }

        private bool BallTypeCheck(Objective obj, BallBase.eBallType ballType)
        {
            return (obj.ballType == BallBase.eBallType.Any || obj.ballType == ballType);
        }

        /// <summary>
        /// Out acts as the wildcard for the field direction, so only objectives naming another
        /// direction are filtered here.
        /// </summary>
        private bool FieldDirectionCheck(Objective obj, BallBase.HomeRunField fieldDirection)
        {
            return (obj.homeRunField == BallBase.HomeRunField.Out || obj.homeRunField == fieldDirection);
        }

        /// <summary>
        /// Negative stadium id and empty league or division are wildcards, the same scheme used for
        /// players.
        /// </summary>
        private bool ObjectiveMatchesStadium(Objective obj, StadiumDBData stadiumData)
        {
            if (obj.stadiumId >= 0 && obj.stadiumId != stadiumData.Id)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(obj.stadiumLeague))
            {
                if (obj.stadiumLeague != stadiumData.Team.League.ToString())
                {
                    return false;
                }
            }

            if (!string.IsNullOrEmpty(obj.stadiumDivision))
            {
                if (obj.stadiumDivision != stadiumData.Team.Division)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shared filter for every gameplay event: game mode (Any is a wildcard), then the player,
        /// then the stadium.
        /// </summary>
        private bool ObjectiveMatchesPlayerStadiumAndGameMode(Objective obj, eGameMode gameMode, StadiumDBData stadiumUsed, Player playerUsed)
        {
            if (obj.gameMode != eGameMode.Any && obj.gameMode != gameMode)
            {
                return false;
            }

            if (!ObjectiveMatchesPlayer(obj, playerUsed))
            {
                return false;
            }

            if (!ObjectiveMatchesStadium(obj, stadiumUsed))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An Equipment card type accepts any card whose IsEquipment() is true, and any other set
        /// type needs an exact match. The rarity check applies to every card, and Player cards are
        /// also run through the player filter using the database entry for the card's id.
        /// </summary>
        private bool ObjectiveMatchesCardData(Objective obj, ShardCardData cardData)
        {
            if (obj.cardType != ShardData.ShardType.None)
            {
                if (obj.cardType == ShardData.ShardType.Equipment && !(cardData.IsEquipment()))
                {
                    return false;
                }
                else if (obj.cardType != ShardData.ShardType.Equipment && obj.cardType != cardData.type)
                {
                    return false;
                }
            }

            if (obj.rarity != ShardData.RarityType.Unknown && cardData.rarity != obj.rarity)
            {
                return false;
            } 

            if (obj.cardType == ShardData.ShardType.Player && cardData.type == ShardData.ShardType.Player)
            {
                Player player = DatabaseManager.PlayerDb.GetPlayer(cardData.id);
                if (!ObjectiveMatchesPlayer(obj, player))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a fresh list of objectives completed by this hit, unlike the other event methods,
        /// which append to a list the caller passes in.
        /// </summary>
        public void MarkHomeRunHit(HomeRunData homeRunData, out List<UserObjectiveProgress> completedObjectives)
        {
            // Refreshing first keeps progress from landing on an expired daily set.
            UpdateDailyObjectives();
            completedObjectives = new List<UserObjectiveProgress>();
            StadiumDBData stadiumUsed = DatabaseManager.StadiumDB.GetStadiumById(DatabaseManager.ActiveUser.StadiumUsed);
            Player playerUsed = DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed);

            // Combines every home-run filter; the distance check applies only when the objective's
            // minimum is above zero, and an empty landmark id accepts any landmark.
            Func<Objective, bool> objectiveMatches = (Objective obj) =>
            {
                if (!ObjectiveMatchesPlayerStadiumAndGameMode(obj, homeRunData.GameMode, stadiumUsed, playerUsed))
                {
                    return false;
                }

                if (!EquipmentCheck(obj))
                {
                    return false;
                }

                if (!ConsumableCheck(obj))
                {
                    return false;
                }

                if (!TargetCheck(obj, homeRunData.HitTargets))
                {
                    return false;
                }

                if (!BallTypeCheck(obj, homeRunData.BallType))
                {
                    return false;
                }

                if (!FieldDirectionCheck(obj, homeRunData.Direction))
                {
                    return false;
                }

                if (obj.minimumDistance > 0 && homeRunData.Distance < obj.minimumDistance)
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(obj.landmarkId))
                {
                    if (obj.landmarkId != homeRunData.landmarkId)
                    {
                        return false;
                    }
                }
                return true;
            };

            // Home-run total objectives gain 1 per qualifying hit.
            List<UserObjectiveProgress> homeRunObjectives = GetObjectiveProgressByCategory(Objective.Category.HomeRunTotal);
            foreach (var obj in homeRunObjectives)
            {
                if (objectiveMatches(obj.objective))
                {
                    if (obj.AddProgress(1)) //complete!
                    {
                        completedObjectives.Add(obj);
                    }
                }
            }
            
            // Distance objectives gain the hit's rounded distance, so a 412.6 hit adds 413.
            List<UserObjectiveProgress> distanceObjectives = GetObjectiveProgressByCategory(Objective.Category.HomeRunDistance);
            foreach (var obj in distanceObjectives)
            {
                if (objectiveMatches(obj.objective))
                {
                    if (obj.AddProgress(Mathf.RoundToInt(homeRunData.Distance))) //complete!
                    {
                        completedObjectives.Add(obj);
                    }
                }
            }    
        }

        /// <summary>
        /// Counts only Authentic-mode results, and a place at or better than the objective's place
        /// value qualifies; with place value 3, finishes 1 to 3 count and 4 does not.
        /// </summary>
        public void MarkDerbyPlace(int place, ref List<UserObjectiveProgress> completedObjectives)
        {
            UpdateDailyObjectives();

            StadiumDBData stadiumUsed = DatabaseManager.StadiumDB.GetStadiumById(DatabaseManager.ActiveUser.StadiumUsed);
            Player playerUsed = DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed);

            List<UserObjectiveProgress> derbyObjectives = GetObjectiveProgressByCategory(Objective.Category.DerbyPlace);
            foreach (var obj in derbyObjectives)
            {
                // AddProgress returning true is treated as this call completing the objective, and
                // only then is it added to the caller's list.
                if (ObjectiveMatchesPlayerStadiumAndGameMode(obj.objective, eGameMode.Authentic, stadiumUsed, playerUsed) && place <= obj.objective.placeValue)
                {
                    if (obj.AddProgress(1))
                    {
                        completedObjectives.Add(obj);
                    }
                }
            }
        }

        /// <summary>
        /// The caller's list must be non-null; completions are appended to it.
        /// </summary>
        public void MarkGameplay(eGameMode gameMode, ref List<UserObjectiveProgress> completedObjectives)
        {
            UpdateDailyObjectives();

            StadiumDBData stadiumUsed = DatabaseManager.StadiumDB.GetStadiumById(DatabaseManager.ActiveUser.StadiumUsed);
            Player playerUsed = DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed);

            List<UserObjectiveProgress> gameplayObjectives = GetObjectiveProgressByCategory(Objective.Category.GameSession);
            foreach (var obj in gameplayObjectives)
            {
                if (ObjectiveMatchesPlayerStadiumAndGameMode(obj.objective, gameMode, stadiumUsed, playerUsed))
                {
                    if (obj.AddProgress(1)) //complete!
                    {
                        completedObjectives.Add(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Victories are checked against the HeadToHead game mode for every objective in this
        /// category.
        /// </summary>
        public void MarkMultiplayerVictory(ref List<UserObjectiveProgress> completedObjectives)
        {
            UpdateDailyObjectives();

            StadiumDBData stadiumUsed = DatabaseManager.StadiumDB.GetStadiumById(DatabaseManager.ActiveUser.StadiumUsed);
            Player playerUsed = DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed);

            List<UserObjectiveProgress> gameplayObjectives = GetObjectiveProgressByCategory(Objective.Category.MultiplayerVictory);

            foreach (var obj in gameplayObjectives)
            {
                if (ObjectiveMatchesPlayerStadiumAndGameMode(obj.objective, eGameMode.HeadToHead, stadiumUsed, playerUsed))
                {
                    if (obj.AddProgress(1)) //complete!
                    {
                        completedObjectives.Add(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Points are also checked against the HeadToHead mode, and the whole amount is added at
        /// once, so a single call can complete an objective.
        /// </summary>
        public void CountArcadePoints(int points, ref List<UserObjectiveProgress> completedObjectives)
        {
            UpdateDailyObjectives();

            StadiumDBData stadiumUsed = DatabaseManager.StadiumDB.GetStadiumById(DatabaseManager.ActiveUser.StadiumUsed);
            Player playerUsed = DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed);

            List<UserObjectiveProgress> arcadePointsObjectives = GetObjectiveProgressByCategory(Objective.Category.ArcadePoints);
            foreach (var obj in arcadePointsObjectives)
            {
                if (ObjectiveMatchesPlayerStadiumAndGameMode(obj.objective, eGameMode.HeadToHead, stadiumUsed, playerUsed))
                {
                    if (obj.AddProgress(points)) //complete!
                    {
                        completedObjectives.Add(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Objectives flagged single-session must be finished within one game, so unfinished ones
        /// drop back to zero; completed ones keep their progress.
        /// </summary>
        public void ResetSingleGameProgress()
        {
            foreach (var obj in m_activeSeriesObjectives)
            {
                if (obj.objective.singleSession && !obj.complete)
                {
                    obj.progress = 0;
                }
            }

            foreach (var obj in m_activeDailyObjectives)
            {
                if (obj.objective.singleSession && !obj.complete)
                {
                    obj.progress = 0;
                }
            }
        }

        /// <summary>
        /// An empty pack name on the objective accepts any pack; completions are not reported back
        /// from here.
        /// </summary>
        public void OpenPack(string packName)
        {
            UpdateDailyObjectives();
            List<UserObjectiveProgress> openPackObjectives = GetObjectiveProgressByCategory(Objective.Category.OpenPack);
            foreach (var obj in openPackObjectives)
            {
                if (string.IsNullOrEmpty(obj.objective.pack) || obj.objective.pack == packName)
                {
                    obj.AddProgress(1);
                }
            }
        }

        /// <summary>
        /// How much progress a matching card adds depends on its type and on the objective's card
        /// type.
        /// </summary>
        public void CollectCards(ShardCardData cardData)
        {
            UpdateDailyObjectives();
            List<UserObjectiveProgress> collectObjectives = GetObjectiveProgressByCategory(Objective.Category.CollectCard);
            foreach (var obj in collectObjectives)
            {
                if (ObjectiveMatchesCardData(obj.objective, cardData))
                {
                    switch (cardData.type)
                    {
                        case ShardData.ShardType.Coins:
                        case ShardData.ShardType.SeltaLor:
                            // A currency card adds its shard amount only to an objective for that
                            // same currency; for example, a Coins card with 50 shards adds 50 to a
                            // Coins objective but 1 to an objective with no card type.
                            if ((obj.objective.cardType == ShardData.ShardType.Coins && cardData.type == ShardData.ShardType.Coins)
                                || (obj.objective.cardType == ShardData.ShardType.SeltaLor && cardData.type == ShardData.ShardType.SeltaLor))
                            {
                                obj.AddProgress(cardData.shards);
                            }
                            else
                            {
                                obj.AddProgress(1);
                            }
                            break;
                        default:
                            // Every other card type adds its shard count.
                            obj.AddProgress(cardData.shards);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Daily entries come first, then series entries; the list is new but its elements are the
        /// live progress objects, so AddProgress on them changes the active state.
        /// </summary>
        private List<UserObjectiveProgress> GetObjectiveProgressByCategory(Objective.Category category)
        {
            return m_activeDailyObjectives.Where(objProg => objProg.objective.category == category).Concat(m_activeSeriesObjectives.Where(objProg => objProg.objective.category == category)).ToList();
        }

        #region Refresh and Skip Monitor
        
        /// <summary>
        /// Regains one skip per elapsed wait period, up to the cap. With cap 2, 0 skips, a 4-hour
        /// wait and nextSkip 5 hours ago: the first pass gives 1 skip and moves nextSkip to 1 hour
        /// ago, the second gives 2 and moves it 3 hours ahead, and the loop stops at the cap.
        /// </summary>
        public void UpdateSkips()
        {
            while(DateTime.Compare(m_nextSkip, TimeUtil.Now()) <=0 && m_skipsRemaining < m_maxSeriesSkips)
            {
                m_skipsRemaining++;
                m_nextSkip = m_nextSkip.Add(m_skipWaitTime);
            }
            //if skips are at max stop monitoring.
            if(m_skipsRemaining == m_maxSeriesSkips)
            {
                // Parks the timer so TimeToNextSkip grows large and no more refills accrue until
                // UseSkip restarts it.
                m_nextSkip = DateTime.MaxValue;
            }
        }

        public int SeriesSkipsRemaining
        {
            get { return m_skipsRemaining; }
        }

        public int MaxSeriesSkips
        {
            get { return m_maxSeriesSkips; }
        }

        public TimeSpan TimeToNextSkip
        {
            get { return m_nextSkip.Subtract(TimeUtil.Now()); }
        }

        public TimeSpan SkipWaitTime
        {
            get { return m_skipWaitTime; }
        }

        public bool SkipsAtMax()
        {
            return m_skipsRemaining == m_maxSeriesSkips;
        }

        public bool SkipAvailable()
        {
            return m_skipsRemaining > 0;
        }

        /// <summary>
        /// Using a skip from a full stock starts a new countdown from now; below the cap the
        /// running countdown continues unchanged.
        /// </summary>
        public void UseSkip()
        {
            if (m_skipsRemaining == m_maxSeriesSkips)
            {
                m_nextSkip = TimeUtil.Now().Add(m_skipWaitTime);
            }

            m_skipsRemaining--;
        }

        public bool DailyObjectivesExpired()
        {
            return DateTime.Compare(m_dailyObjectivesExpiration, TimeUtil.Now()) <= 0;
        }

        /// <summary>
        /// Does nothing until configuration is loaded. An expired set is logged as incomplete when
        /// not every entry was collected and is then replaced; an unexpired set is also replaced
        /// when it is empty, holds an entry whose objective did not resolve, or holds an entry with
        /// no id.
        /// </summary>
        public void UpdateDailyObjectives()
        {
            if(ObjectivesNotInitialized())
            {
                return;
            }

            if (DailyObjectivesExpired())
            {
                if (!AllDailyObjectivesCollected())
                {
                    TrackIncompleteDailyObjectives();
                }
                ClearAndRefillDailyObjectives();
            }
            else if (m_activeDailyObjectives == null || m_activeDailyObjectives.Count == 0 || !AllDailyObjectivesValid() || m_activeDailyObjectives.Count(obj => obj == null || String.IsNullOrEmpty(obj.objectiveId)) > 0)
            {
                ClearAndRefillDailyObjectives();
            }
        }

        /// <summary>
        /// Any entry whose objective failed to resolve, for example after its id left the
        /// configuration, marks the whole set invalid.
        /// </summary>
        private bool AllDailyObjectivesValid()
        {
            foreach(UserObjectiveProgress prog in m_activeDailyObjectives)
            {
                if(prog.objective == null)
                {
                    Debug.Log("***invalid daily: " + prog.objectiveId);
                    return false;
                }
            }
            return true;
        }

        public bool AllDailyObjectivesComplete()
        {
            foreach(UserObjectiveProgress dailyObjective in m_activeDailyObjectives)
            {
                if(!dailyObjective.complete)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True only when every entry is both complete and collected; an empty set counts as
        /// collected.
        /// </summary>
        public bool AllDailyObjectivesCollected()
        {
            foreach(UserObjectiveProgress dailyObjective in m_activeDailyObjectives)
            {
                if (!dailyObjective.complete || !dailyObjective.collected)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Ready when every daily objective has been individually collected and the set bonus has
        /// not been paid.
        /// </summary>
        public bool DailyObjectiveCollectReady()
        {
            return AllDailyObjectivesCollected() && !m_dailyObjectivesCollected;
        }

        public bool DailyObjectiveCompleteForDay()
        {
            return m_dailyObjectivesCollected;
        }


        /// <summary>
        /// Pays only the objective's own coins and SeltaLor; XP and series progress come from the
        /// whole-set bonus in TryCollectAllDailyObjectives.
        /// </summary>
        public bool TryCollectDailyObjective(UserObjectiveProgress obj)
        {
            if (obj.complete && !obj.collected)
            {
                obj.collected = true;
                DatabaseManager.ActiveUser.Coins += obj.objective.CoinReward;
                DatabaseManager.ActiveUser.SeltaLor += obj.objective.MlbuckReward;
                DatabaseManager.UserDb.SaveList();
                TrackObjectiveComplete(obj.objectiveId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Credits the objective's value as XP and as series-reward progress, pays its coins and
        /// SeltaLor, and replaces it in its slot; the replacement is returned, or null when the
        /// objective was not ready. Saving happens inside ClearSeriesObjective.
        /// </summary>
        public UserObjectiveProgress TryCollectSeriesObjective(UserObjectiveProgress obj)
        {
            
            if (obj.complete && !obj.collected)
            {
                obj.collected = true;
                xp += obj.objective.value;
                m_activeSeriesReward.AddProgress(obj.objective.value);
                DatabaseManager.ActiveUser.Coins += obj.objective.CoinReward;
                DatabaseManager.ActiveUser.SeltaLor += obj.objective.MlbuckReward;
                UserObjectiveProgress replacementObj = ClearSeriesObjective(obj);
                TrackObjectiveComplete(obj.objectiveId);
                return replacementObj;
            }
            return null; //no op
        }

        /// <summary>
        /// The replacement goes into the removed entry's index so the visible slot order stays
        /// stable, and it comes from the round-robin cursor.
        /// </summary>
        public UserObjectiveProgress ClearSeriesObjective(UserObjectiveProgress obj)
        {
            int index = m_activeSeriesObjectives.IndexOf(obj);
            m_activeSeriesObjectives.Remove(obj);
            UserObjectiveProgress newObjective = UserObjectiveProgress.FromObjective(GetNextSeriesObjective());
            m_activeSeriesObjectives.Insert(index, newObjective);
            DatabaseManager.UserDb.SaveList();
            return newObjective;
        }

        /// <summary>
        /// Pays the configured set bonus once per daily set, credits XP and series progress, and
        /// sets the flag that blocks a second claim until the set is refilled.
        /// </summary>
        public bool TryCollectAllDailyObjectives()
        {
            if(!DailyObjectiveCollectReady())
            {
                return false;
            }
            xp += m_dailyRewardTotalValue;
            m_activeSeriesReward.AddProgress(m_dailyRewardTotalValue);
            DatabaseManager.ActiveUser.SilentCoinIncrease(m_dailyRewardTotalCoinReward, true);
            DatabaseManager.ActiveUser.SilentBuckIncrease(m_dailyRewardTotalMlbuckReward, true);
            m_dailyObjectivesCollected = true;
            DatabaseManager.UserDb.SaveList();
            TrackDailyObjectivesComplete();
            return true;
        }

        private Objective GetObjectiveById(string objId)
        {
            return m_allSeriesObjectives.FirstOrDefault(obj => obj.id == objId);
        }

        private Objective GetDailyObjectiveById(string objId)
        {
            return m_allDailyObjectives.FirstOrDefault(obj => obj.id == objId);
        }

        private Objective GetSeriesObjectiveById(string objId)
        {
            return m_allSeriesObjectives.FirstOrDefault(obj => obj.id == objId);
        }

        /// <summary>
        /// Builds the set from the first three configured daily objectives, in configuration order,
        /// and needs at least three; the set expires at the next local midnight.
        /// </summary>
        private void ClearAndRefillDailyObjectives()
        {
            m_activeDailyObjectives = new List<UserObjectiveProgress>();
            m_dailyObjectivesExpiration = DateTime.Today.AddDays(1);
            m_dailyObjectivesCollected = false;
            List<Objective> objList_Allobjectives = m_allDailyObjectives;

            for (int i = 0; i < 3; i++)
            {
                Objective newify = objList_Allobjectives[i];
                m_activeDailyObjectives.Add(new UserObjectiveProgress() { objectiveId = newify.id, objective = newify});
            }
        }

        /// <summary>
        /// Tops up the active series list to the configured maximum from the round-robin cursor.
        /// </summary>
        private void InitializeSeriesObjectives()
        {
            while (m_activeSeriesObjectives.Count < m_maxActiveSeriesObjectives)
            {
                m_activeSeriesObjectives.Add(UserObjectiveProgress.FromObjective(GetNextSeriesObjective()));
            }
        }

        /// <summary>
        /// Wraps the cursor at the end of the pool and logs the rollover. For example, with 5
        /// objectives and the cursor at 5, it resets to 0, returns objective 0 and leaves the
        /// cursor at 1.
        /// </summary>
        public Objective GetNextSeriesObjective()
        {
            if(m_nextSeriesObjectiveIndex >= m_allSeriesObjectives.Count)
            {
                m_nextSeriesObjectiveIndex = 0;
                TrackObjectiveRollover();              
            }
            Objective returnObjective = m_allSeriesObjectives[m_nextSeriesObjectiveIndex];
            m_nextSeriesObjectiveIndex ++;
            return returnObjective;
        }
        #endregion

        private List<Objective> GetAllSeriesObjectivesForUserLevel(int level)
        {
            return m_allSeriesObjectives.Where(obj => obj.MinimumLevel <= LevelManager.Instance.CurrentLevel && obj.MaximumLevel >= LevelManager.Instance.CurrentLevel).ToList();
        }

        /// <summary>
        /// Replaces both objective pools on each call. Missing attributes fall back to defaults
        /// (series max active 3, max skips 2, skip wait 60 minutes), and malformed numbers make
        /// int.Parse throw. Reward totals, series rewards and tutorial messages keep their previous
        /// values when their elements are absent.
        /// </summary>
        public void Init(string xml)
        {
            Debug.Log("****Init OBJECTIVES");
            m_allDailyObjectives = new List<Objective>();
            m_allSeriesObjectives = new List<Objective>();
            XDocument objectivesSheet = XDocument.Parse(xml);
            XElement root = objectivesSheet.Root;

            XElement dailyObjectivesData = root.Element(DAILY_OBJECTIVES_ELEMENT);
            if (dailyObjectivesData != null)
            {
                m_dailyRewardTotalValue = dailyObjectivesData.Attribute("value") == null ? 0 : int.Parse(dailyObjectivesData.Attribute("value").Value);
                m_dailyRewardTotalMlbuckReward = dailyObjectivesData.Attribute("seltalor") == null ? 0 : int.Parse(dailyObjectivesData.Attribute("seltalor").Value);
                m_dailyRewardTotalCoinReward = dailyObjectivesData.Attribute("coins") == null ? 0 : int.Parse(dailyObjectivesData.Attribute("coins").Value);

                m_allDailyObjectives = (from element in dailyObjectivesData.Elements(OBJECTIVE_ELEMENT) select new Objective(element)).ToList();
            }

            XElement seriesObjectivesData = root.Element(SERIES_OBJECTIVES_ELEMENT);
            if (seriesObjectivesData != null)
            {
                m_allSeriesObjectives = (from element in seriesObjectivesData.Elements(OBJECTIVE_ELEMENT) select new Objective(element)).ToList();
                m_maxActiveSeriesObjectives = seriesObjectivesData.Attribute("maxActive") == null ? 3 : int.Parse(seriesObjectivesData.Attribute("maxActive").Value);
                m_maxSeriesSkips = seriesObjectivesData.Attribute("maxSkips") == null ? 2 : int.Parse(seriesObjectivesData.Attribute("maxSkips").Value);
                // The configured wait is in minutes.
                int waitTime = seriesObjectivesData.Attribute("skipWaitTime") == null ? 60 : int.Parse(seriesObjectivesData.Attribute("skipWaitTime").Value);
                m_skipWaitTime = TimeSpan.FromMinutes(waitTime);
            }

            if (root.Element("SeriesRewards") != null)
            {
                m_allSeriesRewards = (from element in root.Element("SeriesRewards").Elements("Reward") select SeriesReward.ParseFromXml(element)).ToList();
            }

            if (root.Element("ObjectivesTutorialMessages") != null)
            {
                m_objectiveTutorialMessages = new List<string[]>();
                foreach (XElement msgElement in root.Element("ObjectivesTutorialMessages").Elements("Message"))
                {
                    string[] xmlMessageData = new[]
                    {
                        msgElement.Attribute("title") == null ? String.Empty : msgElement.Attribute("title").Value,
                        msgElement.Attribute("message") == null ? String.Empty : msgElement.Attribute("message").Value,
                    };
                    m_objectiveTutorialMessages.Add(xmlMessageData);
                }
            }
        }

        public List<string[]> ObjectiveTutorialMessages
        {
            get
            {
                return m_objectiveTutorialMessages;
            }
        }

        /// <summary>
        /// Reloads configuration and then rebinds held progress to the new Objective instances.
        /// </summary>
        public void RefreshObjectivesFromXML(string xml)
        {
            Init(xml);
            UpdateObjectiveConfiguration();
        }

        /// <summary>
        /// Ensures there is an active series reward and refreshes it from configuration, falling
        /// back to the first reward for the level when its id is no longer configured. It then
        /// rebinds daily entries by id, leaving null where an id vanished so UpdateDailyObjectives
        /// later refills the set, and replaces series entries whose ids vanished.
        /// </summary>
        private void UpdateObjectiveConfiguration()
        {
            if (ObjectivesNotInitialized())
            {
                return;
            }
            if (m_activeSeriesReward == null)
            {
                m_activeSeriesReward = GetNextAvailableSeriesReward(null);
            }
            SeriesReward modifiedSeries = GetSeriesRewardById(m_activeSeriesReward.id);
            if (modifiedSeries != null)
            {
                m_activeSeriesReward.UpdateValues(modifiedSeries);
            }
            else
            {
                m_activeSeriesReward = GetNextAvailableSeriesReward(null);
                m_activeSeriesReward.UpdateValues(GetSeriesRewardById(m_activeSeriesReward.id));
            }

            foreach (var prog in m_activeDailyObjectives)
            {
                prog.objective = GetDailyObjectiveById(prog.objectiveId);
            }

            // Stale series entries are gathered first because ClearSeriesObjective edits the list,
            // which cannot be changed while the foreach over it is running.
            List<UserObjectiveProgress> objectivesToRemove = new List<UserObjectiveProgress>();
            foreach (var prog in m_activeSeriesObjectives)
            {
                prog.objective = GetSeriesObjectiveById(prog.objectiveId);
                if (prog.objective == null)
                {
                    objectivesToRemove.Add(prog);
                }
            }

            foreach (var obj in objectivesToRemove)
            {
                ClearSeriesObjective(obj); //replace it!
            }
        }

        /// <summary>
        /// Loads saved user state; a null element starts a new user with empty daily progress,
        /// which the final UpdateDailyObjectives fills. The trailing calls must run in this order:
        /// rebinding first makes unresolved daily ids visible to the daily validity check, and
        /// UpdateSkips then catches up skips regained while the player was away.
        /// </summary>
        public void InitUserObjectives(XElement elem)
        {
            if (ObjectivesNotInitialized())
            {
                return;
            }
            Debug.Log("****Init user objectives");
            m_activeDailyObjectives = new List<UserObjectiveProgress>();

            if (elem != null)
            {
                m_activeSeriesReward = SeriesReward.ParseFromXml(elem.Element(ACTIVE_SERIES_ELEMENT));
                xp = elem.Element(XP_ELEMENT) == null ? 0 : int.Parse(elem.Element(XP_ELEMENT).Value);

                XElement dailyObjectivesElem = elem.Element(DAILY_OBJECTIVES_ELEMENT);
                if (dailyObjectivesElem != null)
                {
                    // Dates are read with the invariant culture to match how GetUserObjectives
                    // writes them.
                    m_dailyObjectivesExpiration = dailyObjectivesElem.Attribute(EXPIRATION_ATTRIBUTE) == null ? DateTime.MinValue : DateTime.Parse(dailyObjectivesElem.Attribute(EXPIRATION_ATTRIBUTE).Value, System.Globalization.CultureInfo.InvariantCulture);
                    m_dailyObjectivesCollected = dailyObjectivesElem.Attribute(COLLECTED) == null ? false : (dailyObjectivesElem.Attribute(COLLECTED).Value == "1");
                    m_activeDailyObjectives = dailyObjectivesElem.Elements(OBJECTIVE_ELEMENT).Select(UserObjectiveProgress.ParseFromXml).ToList();
                }

                XElement seriesObjectivesElem = elem.Element(SERIES_OBJECTIVES_ELEMENT);
                if (seriesObjectivesElem != null)
                {
                    m_activeSeriesObjectives = seriesObjectivesElem.Elements(OBJECTIVE_ELEMENT).Select(UserObjectiveProgress.ParseFromXml).ToList();
                    m_nextSeriesObjectiveIndex = seriesObjectivesElem.Attribute(NEXT_OBJECTIVE_INDEX) == null ? 0 : int.Parse(seriesObjectivesElem.Attribute(NEXT_OBJECTIVE_INDEX).Value);
                    // A save without a skip count starts with the full stock.
                    m_skipsRemaining = seriesObjectivesElem.Attribute(SKIPS_ATTRIBUTE) == null ? m_maxSeriesSkips : int.Parse(seriesObjectivesElem.Attribute(SKIPS_ATTRIBUTE).Value); ;
                    m_nextSkip = seriesObjectivesElem.Attribute(NEXT_SKIP_ATTRIBUTE) == null ? DateTime.MinValue : DateTime.Parse(seriesObjectivesElem.Attribute(NEXT_SKIP_ATTRIBUTE).Value, System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            // Saves holding fewer series entries than the configured maximum are topped up before
            // rebinding.
            if(m_activeSeriesObjectives == null || m_activeSeriesObjectives.Count < m_maxActiveSeriesObjectives)
            {
                InitializeSeriesObjectives();
            }

            UpdateObjectiveConfiguration();
            UpdateDailyObjectives();
            UpdateSkips();
        }

        /// <summary>
        /// Writes the structure InitUserObjectives reads: XP, the active series reward when
        /// present, the daily set with expiration and bonus flag, and the series set with cursor,
        /// skips and next-skip time.
        /// </summary>
        public XElement GetUserObjectives()
        {
            XElement returnElement = new XElement(OBJECTIVES_ELEMENT);
            XElement xpElement = new XElement(XP_ELEMENT);
            xpElement.Value = XP.ToString();
            returnElement.Add(xpElement);

            if (m_activeSeriesReward != null)
            {
                XElement seriesElement = m_activeSeriesReward.ToXml();
                returnElement.Add(seriesElement);
            }

            XElement dailyObjectivesElem = new XElement(DAILY_OBJECTIVES_ELEMENT);
            dailyObjectivesElem.SetAttributeValue(EXPIRATION_ATTRIBUTE, m_dailyObjectivesExpiration.ToString(System.Globalization.CultureInfo.InvariantCulture));
            dailyObjectivesElem.SetAttributeValue(COLLECTED, m_dailyObjectivesCollected ? "1" : "0");

            foreach (var obj in m_activeDailyObjectives)
            {
                dailyObjectivesElem.Add(obj.ToXML());
            }
            returnElement.Add(dailyObjectivesElem);

            XElement seriesObjectivesElem = new XElement(SERIES_OBJECTIVES_ELEMENT);
            seriesObjectivesElem.SetAttributeValue(NEXT_OBJECTIVE_INDEX, m_nextSeriesObjectiveIndex);
            seriesObjectivesElem.SetAttributeValue(SKIPS_ATTRIBUTE, m_skipsRemaining);
            seriesObjectivesElem.SetAttributeValue(NEXT_SKIP_ATTRIBUTE, m_nextSkip.ToString(System.Globalization.CultureInfo.InvariantCulture));
            foreach (var obj in m_activeSeriesObjectives)
            {
                seriesObjectivesElem.Add(obj.ToXML());
            }
            returnElement.Add(seriesObjectivesElem);

            return returnElement;
        }

        /// <summary>
        /// JSON form for the server: XP, active series reward, both progress arrays and the cursor;
        /// skips, daily expiration and the bonus flag are not included.
        /// </summary>
        public string ToSFSString()
        {
            StringBuilder sb = new StringBuilder();
            var returnObject = Sfs2X.Entities.Data.SFSObject.NewInstance();

            returnObject.PutInt(XP_ELEMENT, XP);
            returnObject.PutSFSObject(ACTIVE_SERIES_ELEMENT, m_activeSeriesReward.ToSFS());

            var dailyObjectives = Sfs2X.Entities.Data.SFSArray.NewInstance();
            foreach (var obj in m_activeDailyObjectives)
            {
                dailyObjectives.AddSFSObject(obj.ToSFS());
            }
            returnObject.PutSFSArray(DAILY_OBJECTIVES_ELEMENT, dailyObjectives);

            var seriesObjectives = Sfs2X.Entities.Data.SFSArray.NewInstance();
            foreach (var obj in m_activeSeriesObjectives)
            {
                seriesObjectives.AddSFSObject(obj.ToSFS());
            }
            returnObject.PutSFSArray(SERIES_OBJECTIVES_ELEMENT, seriesObjectives);

            returnObject.PutInt(NEXT_OBJECTIVE_INDEX, m_nextSeriesObjectiveIndex);

            return returnObject.ToJson();
        }

        /// <summary>
        /// Everything is parsed into locals and assigned to the manager only after parsing
        /// succeeds, so a failure anywhere leaves the previous progress in place. The
        /// reconciliation calls after the catch run in both cases, and skip state, which this
        /// payload does not carry, keeps its current values.
        /// </summary>
        public void ParseFromSFSString(string sfsString)
        {
            //if there is an error parsing the data, we will just fail silently and hope that 
            //the server send a subsequent response
            try
            {
                var receivedObject = Sfs2X.Entities.Data.SFSObject.NewFromJsonData(sfsString);
                int XPNumber = receivedObject.GetInt(XP_ELEMENT);

                SeriesReward activeReward = null;
                var rewardObject = receivedObject.GetSFSObject(ACTIVE_SERIES_ELEMENT);
                if (rewardObject != null)
                {
                    activeReward = SeriesReward.FromSFS(rewardObject);
                }

                List<UserObjectiveProgress> dailyObjectives = new List<UserObjectiveProgress>();
                var dailyObjectivesReceived = receivedObject.GetSFSArray(DAILY_OBJECTIVES_ELEMENT);
                if (dailyObjectivesReceived != null)
                {
                    while (dailyObjectivesReceived.Size() > 0)
                    {
                        // Drains the received array from the front, converting each element as it
                        // is removed.
                        var objectiveData = (Sfs2X.Entities.Data.SFSObject)dailyObjectivesReceived.RemoveElementAt(0);
                        var obj = UserObjectiveProgress.ParseFromSFS(objectiveData);
                        dailyObjectives.Add(obj);
                    }
                }

                List<UserObjectiveProgress> seriesObjectives = new List<UserObjectiveProgress>();
                var seriesObjectivesReceived = receivedObject.GetSFSArray(SERIES_OBJECTIVES_ELEMENT);
                if (seriesObjectivesReceived != null)
                {
                    while (seriesObjectivesReceived.Size() > 0)
                    {
                        var objectiveData = (Sfs2X.Entities.Data.SFSObject)seriesObjectivesReceived.RemoveElementAt(0);
                        var obj = UserObjectiveProgress.ParseFromSFS(objectiveData);
                        seriesObjectives.Add(obj);
                    }
                }

                int nextObjectiveIndex = receivedObject.GetInt(NEXT_OBJECTIVE_INDEX);
                //now everything is successfully parsed, push it onto the manager
                xp = XPNumber;
                m_activeSeriesReward = activeReward;
                m_activeDailyObjectives = dailyObjectives;
                m_activeSeriesObjectives = seriesObjectives;
                m_nextSeriesObjectiveIndex = nextObjectiveIndex;
            }
            catch
            {
                Debug.LogError("Error parsing objectives. Leaving current progress.");
            }
            UpdateObjectiveConfiguration();
            UpdateDailyObjectives();
            UpdateSkips();
        }

        /// <summary>
        /// Analytics events sent through AnalyticsManager.Track; those tied to one objective or
        /// reward carry its id in the event data.
        /// </summary>
        public static void TrackObjectiveComplete(string objID)
        {
            Dictionary<string, object> trackData = new Dictionary<string, object>
            {
                {EventNames.ObjectiveId, objID},
            };
            AnalyticsManager.Track(EventNames.ObjectiveComplete, trackData);
        }

        public static void TrackObjectiveSkip(string objID)
        {
            Dictionary<string, object> trackData = new Dictionary<string, object>
            {
                {EventNames.ObjectiveId, objID},
            };
            AnalyticsManager.Track(EventNames.SkipObjective, trackData);
        }

        public static void TrackDailyObjectivesComplete()
        {
            AnalyticsManager.Track(EventNames.DailyObjectivesComplete, null);
        }

        public static void TrackIncompleteDailyObjectives()
        {
            AnalyticsManager.Track(EventNames.DailyObjectivesIncomplete, null);
        }

        public static void TrackSeriesCollect(string rewardId)
        {
            Dictionary<string, object> trackData = new Dictionary<string, object>
            {
                {EventNames.SeriesId, rewardId},
            };
            AnalyticsManager.Track(EventNames.SeriesCollect, trackData);
        }

        public static void TrackObjectiveRollover()
        {
            AnalyticsManager.Track(EventNames.ObjectiveRollover, null);
        }
    }
}
