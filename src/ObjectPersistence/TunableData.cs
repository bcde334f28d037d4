using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;


namespace ObjectPersistence
{
    public class TunableData
    {
        public int Version = -1;
        public int CurrentDerbyYear;
        public readonly TunableDerbyMP DerbyMP;
        public readonly List<TunableReward> DerbySPRewards;
        public readonly List<TunableMultipler> Multipliers;
        public readonly List<TunableReward> DailyReward;
        public readonly TunableAppRating AppRating;
        public readonly int TipTime;
        public readonly TunableOnboarding Onboarding;
        public readonly List<TunableAdProvider> AdProviders;
        public readonly List<TunableAdReward> AdRewards;
        public readonly TunableOfferWallSettings OfferWallSettings;
        public readonly TunableDoubleOffer DoubleOffer;
        public readonly List<TunableBonusBall> BonusBalls;
        public readonly TunableConsumableSlotCost ConsumableSlotCost;
        public readonly TunableIntroCameraTimes IntroCameraTimes;
        public readonly TunableDerbyAI DerbyAI;
        public readonly TunableLevels Levels;
		public readonly List<TunablePitchMechanic> PitchMechanic;
        public readonly List<TunableInterstitial> Interstitials;
        public readonly List<TunableLocalNotification> Notifications;
		public readonly List<TunablePromoCode> PromoCodes;
        public readonly List<TunableIAPBundle> IAPBundles;
        public readonly List<TunableUnlockableBundle> UnlockableBundles;
        public readonly string DataVersion;
        public readonly TunableDailyObjective DailyObjective;
        public readonly List<InboxMessage> IncomingInboxMessages;
        public readonly List<TunableBannerMessageContent> AllBannerMessages;
        public readonly TunableCardLevels PlayerCardLevels;
        public readonly TunableEquipmentLevels EquipmentCardLevels;
        public readonly TunableUniformLevels UniformLevels;
        public readonly List<TunableShardTransfer> ShardTransfers;
        public readonly TunableSaleActive SaleActive;
        public readonly TunableSaleActive SaleActiveAndroid;
        public RevenueTrackingFormat revenueTrackingFormat;
        public float CanadianDollarConversion;
        public string DoNotSellUrl;
        private readonly XElement source;

        #region Enums
        public enum RevenueTrackingFormat
        {
            A,
            B,
            C,
            D,
            E
        }
        #endregion

        public TunableData( XElement rootNode )
        {
            source = rootNode;
            Version = Convert.ToInt32( rootNode.Attribute( "version" ).Value );

            CurrentDerbyYear = rootNode.Element("CurrentDerbyYear") == null ? User.CURRENT_DERBY_YEAR : Convert.ToInt32(rootNode.Element("CurrentDerbyYear").Value);
            DerbyMP = new TunableDerbyMP( rootNode.Element( "DerbyMultiplayer" ) );
            DerbySPRewards = rootNode.Element( "DerbySinglePlayer" ).Elements( "Reward" ).Select(rewardElement => new TunableReward(rewardElement)).ToList();
            Multipliers = rootNode.Element( "Multipliers" ).Elements( "Multiplier" ).Select(multiplierElement => new TunableMultipler(multiplierElement)).ToList();
            DailyReward = rootNode.Element( "DailyRewards" ) == null ? null : rootNode.Element( "DailyRewards" ).Elements( "Day" ).Select(rewardElement => new TunableReward(rewardElement)).ToList();
            if (DailyReward == null || DailyReward.Count == 0)
            {
                DailyReward = rootNode.Element("DailyReward").Elements("Day").Select(rewardElement => new TunableReward(rewardElement)).ToList();
            }
            AppRating = new TunableAppRating( rootNode.Element( "AppRating" ) );
            SaleActive = new TunableSaleActive( rootNode.Element( "SaleActive" ) );
            SaleActiveAndroid = new TunableSaleActive( rootNode.Element( "SaleActiveAndroid" ) );
            TipTime = Convert.ToInt32( rootNode.Element( "TipTime" ).Attribute( "durationSeconds" ).Value );
            Onboarding = new TunableOnboarding( rootNode.Element( "Onboarding" ) ); 
            string tagName = "AdProviders";
            #if UNITY_ANDROID
            tagName = "AdProvidersAndroid";            
            #endif
            AdProviders = rootNode.Element( tagName ).Elements( "Provider" ).Select( element => new TunableAdProvider( element ) ).ToList();
            AdRewards = rootNode.Element( "AdRewards" ).Elements( "Reward" ).Select( element => new TunableAdReward( element ) ).ToList();
            OfferWallSettings = new TunableOfferWallSettings( rootNode.Element( "OfferWall" ) );
            DoubleOffer = new TunableDoubleOffer(rootNode.Element("DoubleOffer"));
            BonusBalls = rootNode.Element( "BonusBalls" ).Elements( "Ball" ).Select( element => new TunableBonusBall( element ) ).ToList();
            ConsumableSlotCost = new TunableConsumableSlotCost(rootNode.Element( "ConsumableSlotCost" ));
			IntroCameraTimes = new TunableIntroCameraTimes( rootNode.Element( "IntroCameraTimes" ) );
			DerbyAI = new TunableDerbyAI(rootNode.Element("DerbyAI"));
            Levels = new TunableLevels(rootNode.Element("Levels"));
            PitchMechanic = rootNode.Element( "PitchMechanic" ).Elements( "GameMode" ).Select( element => new TunablePitchMechanic( element ) ).ToList();
            Interstitials = rootNode.Element( "Interstitials" ).Elements( "Interstitial" ).Select( element => new TunableInterstitial( element ) ).ToList();
            Notifications = rootNode.Element( "Notifications" ).Elements( "Notification" ).Select( element => new TunableLocalNotification( element ) ).ToList();
            if (rootNode.Element("MainMenuMessages") != null)
            {
                AllBannerMessages = rootNode.Element("MainMenuMessages").Elements("Message").Select(element => new TunableBannerMessageContent(element)).ToList();
            }
            else
            {
                AllBannerMessages = new List<TunableBannerMessageContent>();
            }
			if(rootNode.Element("PromoCodes") != null)
			{
				PromoCodes = rootNode.Element("PromoCodes").Elements("PromoCode").Select(element => new TunablePromoCode(element)).ToList();
			}
			
            if (rootNode.Element("IAPBundles") != null)
            {
                IAPBundles = rootNode.Element("IAPBundles").Elements("IAPBundle").Select(element => new TunableIAPBundle(element)).ToList();
            }
            if (rootNode.Element("UnlockableBundles") != null)
            {
                UnlockableBundles = rootNode.Element("UnlockableBundles").Elements("Bundle").Select(element => new TunableUnlockableBundle(element)).ToList();
            }

            if (rootNode.Element("InboxMessages") != null)
            {
                IncomingInboxMessages = rootNode.Element("InboxMessages").Elements("Message").Select(element => new InboxMessage(element)).ToList();
            }
            PlayerCardLevels = new TunableCardLevels(rootNode.Element("PlayerCardLevels"));
            EquipmentCardLevels = new TunableEquipmentLevels(rootNode.Element("EquipmentCardLevels"));
            UniformLevels = new TunableUniformLevels(rootNode.Element("UniformCardLevels"));

            if (rootNode.Element("RevenueTrackingFormat") != null)
            {
                revenueTrackingFormat = (RevenueTrackingFormat)Enum.Parse(typeof(RevenueTrackingFormat), rootNode.Element("RevenueTrackingFormat").Value);
            }
            else
            {
                revenueTrackingFormat = RevenueTrackingFormat.A;
            }
            if (rootNode.Element("CanadianDollarConversion") != null)
            {
                CanadianDollarConversion = float.Parse(rootNode.Element("CanadianDollarConversion").Value);
            }
            else
            {
                CanadianDollarConversion = .75f;
            }

            if (rootNode.Element("ShardTransfers") != null)
            {
                ShardTransfers = rootNode.Element("ShardTransfers").Elements("Shard").Select(element => new TunableShardTransfer(element)).ToList();
            }
            else
            {
                ShardTransfers = new List<TunableShardTransfer>();
            }

            if (rootNode.Element("DoNotSellUrl") != null)
            {
                DoNotSellUrl = rootNode.Element("DoNotSellUrl").Value;
            }
            else
            {
                DoNotSellUrl = "https://privacyportal.onetrust.com/webform/YOUR_ORGANIZATION_ID/YOUR_WEBFORM_ID";
            }
        }
      
        public void Serialize( XElement rootNode )
        {
            rootNode.Add( new XAttribute( "version", Version.ToString() ) );
            rootNode.Add( new XElement( "CurrentDerbyYear", CurrentDerbyYear.ToString()) );
            rootNode.Add( DerbyMP.Serialize() );
            rootNode.Add( new XElement( "DerbySinglePlayer", DerbySPRewards.Select( reward => reward.Serialize() ) ) );
            rootNode.Add( new XElement( "Multipliers", Multipliers.Select( multiplier => multiplier.Serialize() ) ) );
            rootNode.Add( new XElement( "DailyReward", DailyReward.Select( reward => reward.Serialize( "Day" ) ) ) );
            rootNode.Add( AppRating.Serialize() );
            rootNode.Add( Onboarding.Serialize() );
            rootNode.Add( ConsumableSlotCost.Serialize() );
			rootNode.Add( IntroCameraTimes.Serialize() );
            rootNode.Add(Levels.Serialize());
			rootNode.Add( DerbyAI.Serialize() );
            rootNode.Add( source.Elements().Where( element => rootNode.Element( element.Name ) == null ).ToList() );
        }

        public List<TunableBannerMessageContent> ActiveMessages()
        {
            return AllBannerMessages.Where(message => message.IsActive).ToList();
        }

        public void AddBannerMessageToFront(string jsonData)
        {
            TunableBannerMessageContent message = null;
            try
            {
                message = TunableBannerMessageContent.FromJson(jsonData);
            }
            catch
            {
                return;
            }
            if (AllBannerMessages.FirstOrDefault(mess => mess.id == message.id) == null)
            {
                AllBannerMessages.Insert(0, message);
            }
        }

        public List<TunableIAPBundle> ActiveBundles()
        {
            return IAPBundles.Where(bundle => bundle.Active).ToList();
        }

        public int TotalShardsForLevel(ShardData.ShardType type, ShardData.RarityType rarity, int level)
        {
            int ret = 0;
            List<TunableCardLevels.CardLevel> levelList = null;
            if (type == ShardData.ShardType.Player)
            {
                if (PlayerCardLevels.CardLevels.ContainsKey(rarity))
                {
                    levelList = PlayerCardLevels.CardLevels[rarity];
                }
            }
            else if (ShardData.IsEquipmentType(type))
            {
                if (EquipmentCardLevels.CardLevels.ContainsKey(rarity))
                {
                    levelList = EquipmentCardLevels.CardLevels[rarity];
                }
            }
            else if ( type == ShardData.ShardType.Uniform )
            {
                if ( UniformLevels.CardLevels.ContainsKey( rarity ) )
                {
                    levelList = UniformLevels.CardLevels[rarity];
                }
            }
            if (levelList != null )
            {
                for (int i = 0; i < level; ++i )
                {
                    if (i >= levelList.Count)
                    {
                        continue;
                    }
                    ret += levelList[i].shards;
                }
            }
            return ret;
        }

        public int TotalCoinsForLevel(ShardData.ShardType type, ShardData.RarityType rarity, int level)
        {
            int ret = 0;
            List<TunableCardLevels.CardLevel> levelList = null;
            if (type == ShardData.ShardType.Player)
            {
                if (PlayerCardLevels.CardLevels.ContainsKey(rarity))
                {
                    levelList = PlayerCardLevels.CardLevels[rarity];
                }
            }
            else if (ShardData.IsEquipmentType(type))
            {
                if (EquipmentCardLevels.CardLevels.ContainsKey(rarity))
                {
                    levelList = EquipmentCardLevels.CardLevels[rarity];
                }
            }
            else if (type == ShardData.ShardType.Uniform)
            {
                if (UniformLevels.CardLevels.ContainsKey(rarity))
                {
                    levelList = UniformLevels.CardLevels[rarity];
                }
            }
            if (levelList != null)
            {
                for (int i = 0; i < level; ++i)
                {
                    if (i >= levelList.Count)
                    {
                        continue;
                    }
                    ret += levelList[i].cost;
                }
            }
            return ret;
        }

        public void Print() {
        }
    }
}
