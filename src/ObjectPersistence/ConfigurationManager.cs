/*
 * Applies an SFS configuration object to runtime data held by several managers and databases, and
 * keeps an encrypted binary copy of it in the app's persistent data folder. ApplyConfigOverrides
 * reads each optional array section and hands every parsed entry to its owner, then by default
 * writes the object to disk. LoadLocalConfig replays that saved copy with writing turned off, so
 * the last config is applied again without rewriting the file. Inbox messages are removed before
 * saving, so they are applied once and never replayed from disk.
 */
using System.IO;
using Sfs2X.Entities.Data;
using Sfs2X.Util;
using UnityEngine;

namespace ObjectPersistence
{
    public class ConfigurationManager
    {
        /// <summary>
        /// File name joined to Application.persistentDataPath; it is a public static field, so
        /// changing it moves both reads and writes.
        /// </summary>
        public static string FILE_NAME = "_persist.cfg";

        public static void WriteConfigToDisk(ISFSObject configObject)
        {
            // Serializes the whole object to SFS binary before encryption;
            // DecryptAndLoadBinaryFile and NewFromBinaryData in LoadLocalConfig reverse these two
            // steps.
            ByteArray encoded = configObject.ToBinary();

            ObjectPersistence.Encryption.SaveEncryptedBinaryFile(LocalConfigFilePath(), encoded.Bytes);
        }

        public static void LoadLocalConfig()
        {
            // Check the current admin config on disk
            if (File.Exists(LocalConfigFilePath()))
            {
                // Exceptions from decryption or parsing are not handled here and reach the caller.
                byte[] bytes = Encryption.DecryptAndLoadBinaryFile(LocalConfigFilePath());
                ByteArray byteArray = new ByteArray(bytes);

                ISFSObject adminconfig = SFSObject.NewFromBinaryData(byteArray);

                if (adminconfig != null)
                {
                    // Passing false keeps this replay from writing back the file it was just read
                    // from.
                    ApplyConfigOverrides(adminconfig, false);
                }
            }
            else
            {
                // No local config file yet
            }
        }

        static string LocalConfigFilePath()
        {
            return Path.Combine(Application.persistentDataPath, FILE_NAME);
        }

        // Process the returned admin config object and override any runtime values as needed
        public static void ApplyConfigOverrides(ISFSObject configObject, bool writeToDisk = true)
        {
            #region LocalPlayerOverridesInit

            // Each section below is optional: a null array skips it, and sections are applied in
            // this fixed order.
            ISFSArray playerSaleArray = configObject.GetSFSArray("playerSales");
            if (playerSaleArray != null)
            {
                foreach (SFSObject sfsObj in playerSaleArray)
                {
                    int playerId = sfsObj.GetInt("playerId");
                    SaleData saleData = SaleData.ParseFromSFSObject(sfsObj.GetSFSObject("saleData"));

                    // Player sales need an id above zero, while the LTO and stadium sections below
                    // also accept zero; entries whose sale data parses to null are dropped.
                    if (playerId > 0 && saleData != null)
                    {
                        DatabaseManager.PlayerDb.AddPlayerSale(playerId, saleData);
                    }
                }
            }

            ISFSArray playerLtoArray = configObject.GetSFSArray("playerLtoPeriods");
            if (playerLtoArray != null)
            {
                foreach (SFSObject sfsObj in playerLtoArray)
                {
                    int playerId = sfsObj.GetInt("playerId");
                    SaleData saleData = SaleData.ParseFromSFSObject(sfsObj.GetSFSObject("saleData"));

                    if (playerId >= 0 && saleData != null)
                    {
                        DatabaseManager.PlayerDb.AddPlayerLTOPeriod(playerId, saleData);
                    }
                }
            }

            ISFSArray stadiumSaleArray = configObject.GetSFSArray("stadiumSales");
            if (stadiumSaleArray != null)
            {
                foreach (SFSObject sfsObj in stadiumSaleArray)
                {
                    int stadiumId = sfsObj.GetInt("stadiumId");
                    SaleData saleData = SaleData.ParseFromSFSObject(sfsObj.GetSFSObject("saleData"));

                    if (stadiumId >= 0 && saleData != null)
                    {
                        DatabaseManager.StadiumDB.AddStadiumSale(stadiumId, saleData);
                    }


                }
            }

            // In this and the following card pack sections, an entry is skipped when its parser
            // returns null.
            ISFSArray marketCardArray = configObject.GetSFSArray("limitedPacks");
            if (marketCardArray != null)
            {
                foreach (SFSObject sfsObj in marketCardArray)
                {
                    MarketPack newPack = MarketPack.ParseFromSFS(sfsObj);
                    if (newPack != null)
                    {
                        CardPackManager.Instance.AddLimitedEditionPack(newPack);
                    }
                }
            }

            ISFSArray victoryPackArray = configObject.GetSFSArray("victoryPackWeights");
            if (victoryPackArray != null)
            {
                foreach (SFSObject sfsObj in victoryPackArray)
                {
                    VictoryPackWeight packWeight = VictoryPackWeight.ParseFromSFS(sfsObj);
                    if (packWeight != null)
                    {
                        CardPackManager.Instance.AddVictoryPack(packWeight);
                    }
                }
            }

            ISFSArray tournamentRewardsListArray = configObject.GetSFSArray("tournamentRewards");
            if (tournamentRewardsListArray != null)
            {
                foreach (SFSObject sfsObj in tournamentRewardsListArray)
                {
                    TournamentRewardList tournList = TournamentRewardList.ParseFromSFS(sfsObj);
                    if (tournList != null)
                    {
                        CardPackManager.Instance.AddTournamentRewardList(tournList);
                    }
                }
            }

            ISFSArray marketCardsArray = configObject.GetSFSArray("marketCards");
            if (marketCardsArray != null)
            {
                foreach (SFSObject sfsObj in marketCardsArray)
                {
                    MarketCard card = MarketCard.ParseFromSFS(sfsObj);
                    if (card != null)
                    {
                        CardPackManager.Instance.AddMarketCard(card);
                    }
                }
            }

            ISFSArray packSaleArray = configObject.GetSFSArray("packSales");
            if (packSaleArray != null)
            {
                foreach (SFSObject sfsObj in packSaleArray)
                {
                    // Unlike the sections around it, each entry is passed on with its pack name
                    // and parsed sale without any filtering here.
                    CardPackManager.Instance.AddPackSale(sfsObj.GetUtfString("packName"), SaleData.ParseFromSFSObject(sfsObj.GetSFSObject("saleData")));
                }
            }

            ISFSArray marketBundlesArray = configObject.GetSFSArray("marketBundles");
            if (marketBundlesArray != null)
            {
                foreach (SFSObject sfsObj in marketBundlesArray)
                {
                    MarketBundle bundle = MarketBundle.ParseFromSFS(sfsObj);
                    if (bundle != null)
                    {
                        CardPackManager.Instance.AddMarketBundle(bundle);
                    }
                }
            }

            ISFSArray inboxMessageArray = configObject.GetSFSArray("inboxMessages");
            if (inboxMessageArray != null)
            {
                foreach (SFSObject sfsObj in inboxMessageArray)
                {
                    var message = InboxMessage.ParseFromSFS(sfsObj);
                    if (message != null)
                    {
                        InboxManager.Instance.TryAddMessage(message);
                    }
                }
                // Saved once after the whole batch and only when the section is present. The
                // removal below runs even when the section is absent, and it must come before
                // WriteConfigToDisk; otherwise a replay by LoadLocalConfig would add the messages
                // again.
                DatabaseManager.UserDb.SaveList();
            }
            // Remove inboxMessages from the config after we used it quick, since we don't need to save it locally.
            configObject.RemoveElement("inboxMessages");

            ISFSArray interstitialManagerArray = configObject.GetSFSArray("interstitials");
            if (interstitialManagerArray != null)
            {
                foreach (SFSObject sfsObj in interstitialManagerArray)
                {
                    // Every entry is built and offered with no null filter; whether it is kept is
                    // left to TryAddInterstitial.
                    TunableInterstitial interstitial = new TunableInterstitial(sfsObj);
                    InterstitialManager.Instance.TryAddInterstitial(interstitial);
                }
            }

            string[] bannerMessageArray = configObject.GetUtfStringArray("bannerMessages");
            if (bannerMessageArray != null)
            {
                foreach (string message in bannerMessageArray)
                {
                    // Messages are passed one at a time in array order.
                    DatabaseManager.TunableDB.TunableData.AddBannerMessageToFront(message);
                }

            }

            ISFSArray seasonsArray = configObject.GetSFSArray("seasons");
            if (seasonsArray != null)
            {
                foreach (SFSObject sfsObj in seasonsArray)
                {
                    // Seasons are passed on as raw SFS objects without parsing here.
                    SeasonPassManager.AddSeasonFromSFS(sfsObj);
                }
            }

            #endregion

            // Store this new configuration in a persistent file
            if (writeToDisk)
            {
                // Runs after every section has been applied and inbox messages removed, so the
                // saved copy holds everything except those messages; LoadLocalConfig passes false
                // here.
                WriteConfigToDisk(configObject);
            }
        }
    }
}
