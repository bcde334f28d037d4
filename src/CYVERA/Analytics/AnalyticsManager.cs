/*
 * Sends analytics calls from game code to a fixed set of tracking services. Static helpers build a
 * string-keyed parameter dictionary, often filled from the active user and the current game mode.
 * They pass it through Track, TrackState or TrackUserMonetization to the lazily created singleton,
 * which loops over its service list. Init must run first, because it builds the singleton,
 * initializes and registers the services and creates the purchase validator. Purchase helpers also
 * drop repeated store transaction ids and send a one-time first-purchase event per currency, gated
 * on flags held by the active user.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObjectPersistence;

namespace CYVERA.Analytics
{
    /// <summary>
    /// Singleton holding the registered services and the transaction ids already reported during
    /// this run.
    /// </summary>
    public class AnalyticsManager
    {
        /// <summary>
        /// Revenue in US dollars reported by TrackAdViewed for each served ad.
        /// </summary>
        private static readonly double adServedRevenue = .01;
        /// <summary>
        /// Shared singleton, set by Init or, if Instance is read first, by that first read.
        /// </summary>
        private static AnalyticsManager instance;
        public PurchaseValidator purchaseValidator;
        /// <summary>
        /// Transaction ids already reported by LogIAPSuccess. They are kept only in memory, so the
        /// duplicate check covers this process only, and Contains scans the whole list on every
        /// call.
        /// </summary>
        private List<string> trackedTransactions = new List<string>();

        public AnalyticsManager() { }

        /// <summary>
        /// Creates a bare manager on first access without calling InitializeServices. If this runs
        /// before Init, Init finds a non-null instance and skips service setup, so every later
        /// Track call reaches zero services.
        /// </summary>
        public static AnalyticsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AnalyticsManager();
                }
                return instance;
            }
        }

        public static void Init()
        {
            if (instance == null)
            {
                instance = new AnalyticsManager();
                instance.InitializeServices();
                instance.purchaseValidator = new PurchaseValidator();
            }
        }
        /// <summary>
        /// Starts empty so that a manager created only through Instance loops over nothing instead
        /// of failing on null. InitializeServices replaces this list.
        /// </summary>
        private List<IAnalyticsService> _trackingServices = new List<IAnalyticsService>();

        /// <summary>
        /// The static entry points forward to the singleton. parms may be null and is passed on
        /// unchanged for each service to handle.
        /// </summary>
        public static void Track(string eventName, Dictionary<string, object> parms = null)
        {
            Instance.TrackEvent(eventName, parms);
        }

        public static void TrackState(string stateName, Dictionary<string, object> parms = null)
        {
            Instance.TrackAppState(stateName, parms);
        }

        public static void TrackUserMonetization(string productName, string productId, int quantity, double dollarValue, string currency, string transactionId, Dictionary<string, object> parms = null)
        {
            Instance.TrackMonetization(productName, productId, quantity, dollarValue, currency, transactionId, parms);
        }

        /// <summary>
        /// Builds the standard purchase payload with numbers sent as strings. The game type is the
        /// play-mode display string in multiplayer and the game-mode display string otherwise. It
        /// reads DatabaseManager.ActiveUser, so a user must be loaded.
        /// </summary>
        public static void LogIAP(string IAPEvent, string productId, float productPrice, string productLocale, int productAmount)
        {
            Dictionary<string, object> event_params = new Dictionary<string, object>()
            {
                {EventNames.IAP_PId, productId },
                {EventNames.IAP_PPrice, productPrice.ToString() },
                {EventNames.IAP_PStore, productLocale },
                {EventNames.IAP_PAmount, productAmount.ToString() },
                {EventNames.IAP_PCoins, DatabaseManager.ActiveUser.Coins.ToString() },
                {EventNames.IAP_PSeltaLor, DatabaseManager.ActiveUser.SeltaLor.ToString() },
                {EventNames.IAP_PGameType, GameMode.GetPlayMode() == ePlayMode.MultiPlayer ? GameMode.GetPlayMode().DisplayString() : GameMode.GetGameMode().DisplayString() },
                {EventNames.User_Time_Played, DatabaseManager.ActiveUser.GetTotalPlayTime().ToString() }
            };

            Track(IAPEvent, event_params);
        }

        /// <summary>
        /// Reports a completed store purchase once per transaction id. An empty id becomes a
        /// NullTransaction event and a repeated id becomes a DuplicateTransaction event, each
        /// carrying only the product id. Any exception is logged, not rethrown.
        /// </summary>
        public static void LogIAPSuccess(string IAPEvent, string productId, float productPrice, string productLocale, int productAmount, string transactionId)
        {
            try
            {
                if (string.IsNullOrEmpty(transactionId))
                {
                    Debug.Log("Null transaction: " + transactionId);
                    string eventName = "NullTransaction";
                    Dictionary<string, object> @params = new Dictionary<string, object>()
                    {
                        { "productId",  productId}
                    };
                    Track(eventName, @params);
                    return;
                }

                if (Instance.trackedTransactions.Contains(transactionId))
                {
                    Debug.Log("Transaction already logged: " + transactionId);
                    string eventName = "DuplicateTransaction";
                    Dictionary<string, object> @params = new Dictionary<string, object>()
                    {
                        { "productId",  productId}
                    };
                    Track(eventName, @params);
                    return;
                }

                Debug.Log("Tracking transaction: " + transactionId);
                // The id is recorded before the events are sent. If LogIAP then throws, the id
                // stays recorded, and a retry with the same id is reported as
                // DuplicateTransaction.
                Instance.trackedTransactions.Add(transactionId);
                LogIAP(IAPEvent, productId, productPrice, productLocale, productAmount);
                // The float price goes through its string form into a double, so 0.99f becomes
                // 0.99 rather than the float's binary value 0.9900000095. The product id also
                // serves as the product name, and quantity is fixed at 1.
                TrackUserMonetization(productId, productId, 1, double.Parse(productPrice.ToString()), productLocale, transactionId);
            }
            catch (Exception)
            {
                Debug.LogError("there was an error tracking the purchase");
            }

        }

        /// <summary>
        /// Short form that sends an empty store locale and an amount of 0.
        /// </summary>
        public static void LogIAP(string IAPEvent, string productId, float productPrice)
        {
            LogIAP(IAPEvent, productId, productPrice, string.Empty, 0);
        }

        /// <summary>
        /// Each served ad sends an Ad_Served event plus a monetization record: product name "AD",
        /// the provider as product id, quantity 1, adServedRevenue in USD and an empty transaction
        /// id.
        /// </summary>
        public static void TrackAdViewed(string adProvider)
        {
            Dictionary<string, object> event_params = new Dictionary<string, object>()
            {
                {EventNames.Ad_ProviderName, adProvider }
            };
            Track(EventNames.Ad_Served, event_params);
            TrackUserMonetization("AD", adProvider, 1, adServedRevenue, "USD", string.Empty);
        }

        public static void TrackPackEvent(string eventName, string packName)
        {
            Dictionary<string, object> event_params = new Dictionary<string, object>()
            {
                { EventNames.Pack_PackName, packName }
            };
            Track(eventName, event_params);
        }

        /// <summary>
        /// The pack helpers send their fixed event name with the pack name. Those paid with
        /// SeltaLor also fire the first-purchase event while the active user's
        /// SendFirstMLBuckPurchaseEvent flag is set.
        /// </summary>
        public static void TrackMarketPackPurchase(string packName)
        {
            TrackPackEvent(EventNames.Pack_BuyMarketPack, packName);
            if (DatabaseManager.ActiveUser.SendFirstMLBuckPurchaseEvent)
            {
                LogFirstPurchase(Currency.Type.SeltaLor, packName);
            }
        }

        public static void TrackEarnMultiplayerPack(string packName)
        {
            TrackPackEvent(EventNames.Pack_EarnMultiplayerPack, packName);
        }

        public static void TrackOpenMultiplayerPack(string packName)
        {
            TrackPackEvent(EventNames.Pack_OpenMultiplayerPack, packName);
        }

        public static void TrackOpenMultiplayerPackEarly(string packName)
        {
            TrackPackEvent(EventNames.Pack_OpenMultiplayerPackEarly, packName);
            if (DatabaseManager.ActiveUser.SendFirstMLBuckPurchaseEvent)
            {
                LogFirstPurchase(Currency.Type.SeltaLor, packName + " Early Open");
            }
        }

        /// <summary>
        /// The level is sent as a string, so level 7 becomes "7".
        /// </summary>
        public static void TrackEarnLevelUpPack(int level, string packName)
        {
            Dictionary<string, object> event_params = new Dictionary<string, object>()
            {
                { EventNames.Pack_PackName, packName },
                { EventNames.Level, level.ToString() }
            };
            Track(EventNames.Pack_EarnLevelUpPack, event_params);
        }

        public static void TrackPackVideoUpgrade(string packName)
        {
            TrackPackEvent(EventNames.Pack_PackVideoUpgrade, packName);
        }

        public static void TrackPackVideoUpgradeDecline(string packName)
        {
            TrackPackEvent(EventNames.Pack_PackVideoUpgradeDecline, packName);
        }

        public static void TrackPackVideoUpgradeFail(string packName)
        {
            TrackPackEvent(EventNames.Pack_PackVideoUpgradeFail, packName);
        }

        public static void TrackOpenDripPack()
        {
            Track(EventNames.Pack_OpenDripReward);
        }

        //LogShardType - on unlock or upgrade
        public static void LogShardUnlock(ObjectPersistence.ShardData.ShardType shardType, ObjectPersistence.ShardData.RarityType rarity, string itemName)
        {
            Dictionary<string, object> event_params = new Dictionary<string, object>()
            {
                {EventNames.ShardType, shardType.ToString() },
                {EventNames.Rarity, rarity.ToString() },
                {EventNames.Name, itemName }
            };

            Track(EventNames.Shard_Unlock, event_params);
        }

        public static void LogShardUpgrade(ObjectPersistence.ShardData.ShardType shardType, ObjectPersistence.ShardData.RarityType rarity, string itemName)
        {
            Dictionary<string, object> event_params = new Dictionary<string, object>()
            {
                {EventNames.ShardType, shardType.ToString() },
                {EventNames.Rarity, rarity.ToString() },
                {EventNames.Name, itemName }
            };

            Track(EventNames.Shard_Upgrade, event_params);
            if (DatabaseManager.ActiveUser.SendFirstCoinPurchaseEvent)
            {
                LogFirstPurchase(Currency.Type.Coins, itemName + " Upgrade");
            }
        }

        /// <summary>
        /// The game mode goes through ToString here, unlike the display string used in LogIAP. It
        /// is replaced with the MultiplayerGame marker whenever the play mode is multiplayer.
        /// Stadium and player names are looked up from the active user's current ids.
        /// </summary>
        public static void LogGameStart()
        {
            Dictionary<string, object> event_params = new Dictionary<string, object>()
            {
                {EventNames.GameModeEvent, GameMode.GetGameMode().ToString() },
                {EventNames.Stadium, DatabaseManager.StadiumDB.GetStadiumNameFromID(DatabaseManager.ActiveUser.StadiumUsed) },
                {EventNames.PlayerUsed, DatabaseManager.PlayerDb.GetPlayerName(DatabaseManager.ActiveUser.PlayerUsed) },
            };

            if (GameMode.GetPlayMode() == ePlayMode.MultiPlayer)
            {
                event_params[EventNames.GameModeEvent] = EventNames.MultiplayerGame;
            }

            Track(EventNames.Game_Started, event_params);
        }

        /// <summary>
        /// Same payload as LogGameStart plus the player id, which is passed as stored instead of
        /// being turned into a string like the other values.
        /// </summary>
        public static void LogGameFinished()
        {
            Dictionary<string, object> event_params = new Dictionary<string, object>()
            {
                {EventNames.GameModeEvent, GameMode.GetGameMode().ToString() },
                {EventNames.Stadium, DatabaseManager.StadiumDB.GetStadiumNameFromID(DatabaseManager.ActiveUser.StadiumUsed) },
                {EventNames.PlayerUsed, DatabaseManager.PlayerDb.GetPlayerName(DatabaseManager.ActiveUser.PlayerUsed) },
                {EventNames.PlayerID, DatabaseManager.ActiveUser.PlayerUsed }
            };

            if (GameMode.GetPlayMode() == ePlayMode.MultiPlayer)
            {
                event_params[EventNames.GameModeEvent] = EventNames.MultiplayerGame;
            }

            Track(EventNames.Game_Finished, event_params);
        }

        public static void LogEquipmentPurchase(ObjectPersistence.EquipmentStore.eEquipmentType eType, string name)
        {
            Dictionary<string, object> event_params = new Dictionary<string, object>()
            {
                {EventNames.EquipmentType, eType.ToString() },
                {EventNames.Name, name }
            };

            Track(EventNames.IAP_EquipmentPurchase, event_params);

            if (DatabaseManager.ActiveUser.SendFirstMLBuckPurchaseEvent)
            {
                LogFirstPurchase(Currency.Type.SeltaLor, name);
            }
        }

        public static void LogConsumablePurchase(string name)
        {
            Dictionary<string, object> event_params = new Dictionary<string, object>()
            {
                {EventNames.Name, name }
            };

            Track(EventNames.IAP_ConsumablePurchase, event_params);

            if (DatabaseManager.ActiveUser.SendFirstCoinPurchaseEvent)
            {
                LogFirstPurchase(Currency.Type.Coins, name);
            }
        }

        /// <summary>
        /// Sends cost and id as strings along with total play time. The first-purchase check uses
        /// the SeltaLor flag.
        /// </summary>
        public static void LogPlayerPurchase(int cost, string name, int id)
        {
            Dictionary<string, object> event_params = new Dictionary<string, object>()
            {
                {EventNames.IAP_Cost, cost.ToString() },
                {EventNames.IAP_PlayerName, name },
                {EventNames.IAP_PId, id.ToString() },
                {EventNames.User_Time_Played, DatabaseManager.ActiveUser.GetTotalPlayTime().ToString() }
            };

            Track(EventNames.IAP_PlayerPurchase, event_params);

            if (DatabaseManager.ActiveUser.SendFirstMLBuckPurchaseEvent)
            {
                LogFirstPurchase(Currency.Type.SeltaLor, name);
            }
        }

        public static void LogPlayerEquipped(int id, string name)
        {
            Dictionary<string, object> event_params = new Dictionary<string, object>()
            {
                {EventNames.PlayerEquip_Name, name },
                {EventNames.PlayerEquip_Id, id.ToString() }
            };

            Track(EventNames.PlayerEquip_Player, event_params);
        }

        /// <summary>
        /// Coins selects the coin event and flag, and every other currency type falls to the
        /// SeltaLor branch. The active user's matching Sent method is called before the event is
        /// tracked. Callers gate this method on the matching SendFirst property.
        /// </summary>
        public static void LogFirstPurchase(Currency.Type costType, string name)
        {
            string eventName = string.Empty;
            if (costType == Currency.Type.Coins)
            {
                eventName = EventNames.FirstPurchaseAfterCoin;
                DatabaseManager.ActiveUser.SentFirstCoinPurchaseEvent();
            }
            else
            {
                eventName = EventNames.FirstPurchaseAfterMLBuck;
                DatabaseManager.ActiveUser.SentFirstMLBuckPurchaseEvent();
            }
            Dictionary<string, object> event_params = new Dictionary<string, object>()
            {
                {EventNames.Purchase_PItemName, name }
            };

            Track(eventName, event_params);
        }

        /// <summary>
        /// Registers Adobe, Flurry and then AppsFlyer, calling each service's Init before adding
        /// it. If any Init throws, the services after it stay unregistered while the singleton is
        /// already set, so a later Init call will not retry.
        /// </summary>
        private void InitializeServices()
        {
            _trackingServices = new List<IAnalyticsService>();

            AdobeAnalyticsService adobeAnalytics = new AdobeAnalyticsService();
            adobeAnalytics.Init();
            _trackingServices.Add(adobeAnalytics);
            FlurryService flurryService = new FlurryService();
            flurryService.Init();
            _trackingServices.Add(flurryService);
            AppsFlyerService appsFlyerService = new AppsFlyerService();
            appsFlyerService.Init();
            _trackingServices.Add(appsFlyerService);
        }

        /// <summary>
        /// Each service call has its own try block, so a failing service is logged and the
        /// remaining services still receive the event.
        /// </summary>
        private void TrackEvent(string eventName, Dictionary<string, object> parms = null)
        {
            for (int i = 0; i < _trackingServices.Count; i++)
            {
                try
                {
                    _trackingServices[i].TrackEvent(eventName, parms);
                }
                catch (Exception)
                {
                    Debug.LogError("error tracking event");
                }
            }
        }

        /// <summary>
        /// Unlike TrackEvent, there is no catch per service, so an exception from one service stops
        /// the loop and reaches the caller.
        /// </summary>
        private void TrackAppState(string stateName, Dictionary<string, object> parms = null)
        {
            for (int i = 0; i < _trackingServices.Count; i++)
            {
                _trackingServices[i].TrackState(stateName, parms);
            }
        }

        /// <summary>
        /// Failures behave as in TrackAppState: an exception from one service ends the loop, and
        /// the services after it receive nothing.
        /// </summary>
        public void TrackMonetization(string productName, string productId, int quantity, double dollarValue, string currency, string transactionId, Dictionary<string, object> parms = null)
        {
            for (int i = 0; i < _trackingServices.Count; i++)
            {
                _trackingServices[i].TrackMonetization(productName, productId, quantity, dollarValue, currency, transactionId, parms);
            }
        }
    }
}
