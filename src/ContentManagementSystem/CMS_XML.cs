/*
 * Turns the text assets of a downloaded content bundle into game data by handing each named
 * asset's text to the matching database or manager. ProcessXmlAssetBundle is the only public
 * entry. It runs as a coroutine, waits for the database, then calls the private loaders in a fixed
 * order. It finishes with steps that rebuild data derived from them. Each loader does nothing when
 * the bundle is null or lacks its asset name, and most pass along the static m_saveFilesToDisk
 * flag, which is false.
 */
using System.Collections;
using System.Xml.Linq;
using ObjectPersistence;
using UnityEngine;

namespace ContentManagementSystem
{
    //Handles reading xml from content assets and converts the xml to the specific classtype for the data
    //Once the binary data is read from the bundle this class takes it and generates the expected data for the game.
    public class CMS_XML : MonoBehaviour
    {
        /// <summary>
        /// Fixed at false and passed as the last argument to the database updates below, so each of
        /// those calls gets the same value.
        /// </summary>
        private static readonly bool m_saveFilesToDisk = false;

        
        /// <summary>
        /// Meant to be started as a Unity coroutine; after the wait loop everything below runs
        /// synchronously in one frame. The finishing calls run even if the bundle is null or held
        /// none of the assets, and an exception from any loader ends the coroutine so nothing after
        /// it runs.
        /// </summary>
        public static IEnumerator ProcessXmlAssetBundle(AssetBundleData assetBundleData, AssetBundle assetBundle)
        {
            Debug.Log("--> CMS_XML::ProcessXmlAssetBundle()");
            // Yielding null resumes on the next frame, so this polls once per frame; the loaders
            // below use DatabaseManager members.
            while (DatabaseManager.Instance == null)
            {
                //wait until the database exists
                yield return null;
            }


            // Each loader acts only if its asset name is in the bundle, so one bundle may update
            // any subset of the data.
            ProcessPlayerXml(assetBundleData, assetBundle);
            ProcessEquipmentXml(assetBundleData, assetBundle);
            ProcessConsumablesXml(assetBundleData, assetBundle);
            ProcessLocalizationTxt(assetBundleData, assetBundle);
            ProcessTunableXml(assetBundleData, assetBundle);
            ProcessIAPXml(assetBundleData, assetBundle);
            ProcessObjectivesXml(assetBundleData, assetBundle);
            ProcessYearsXml(assetBundleData, assetBundle);
            ProcessStadiumsXml(assetBundleData, assetBundle);
            ProcessCardPackXml(assetBundleData, assetBundle);
            ProcessUniformXml(assetBundleData, assetBundle);
            ProcessSeasonsXml(assetBundleData, assetBundle);

            // Placed after every loader, so these calls run once the bundle's data has been handed
            // over.
            DatabaseManager.ActiveUser.UnlockAllDefaultUniforms();
            CardPackManager.Instance.GenerateAllAvailableCards();
            AchievementsManager.Instance.CheckForAchievementsDBInitValues();
            ConfigurationManager.LoadLocalConfig();
        }

        private static void ProcessCardPackXml(AssetBundleData assetBundleData, AssetBundle assetBundle)
        {
            if (assetBundle != null && assetBundle.Contains("CardPacks"))
            {
                CMS.DebugPrint("ProcessCardPackXml: " + assetBundleData.BundleName);

                // ToString on a TextAsset yields its text, which is what the manager receives here
                // and in the other fixed-name loaders.
                string cardPacksXmlText = assetBundle.LoadAsset("CardPacks").ToString();
                CardPackManager.Instance.Init(cardPacksXmlText);
                // Runs right after Init, so the drip reward refresh comes after the card pack data
                // is replaced.
                RewardManager.Instance.UpdateDripRewards();
            }
        }

        private static void ProcessSeasonsXml(AssetBundleData assetBundleData, AssetBundle assetBundle)
        {
            if (assetBundle != null && assetBundle.Contains("Seasons"))
            {
                CMS.DebugPrint("ProcessSeasonsXml: " + assetBundleData.BundleName);
                string xmlText = assetBundle.LoadAsset("Seasons").ToString();
                SeasonPassManager.Init(xmlText);
            }
        }

        private static void ProcessUniformXml(AssetBundleData assetBundleData, AssetBundle assetBundle)
        {
            if (assetBundle != null && assetBundle.Contains("Uniforms"))
            {
                CMS.DebugPrint("ProcessUniformsXml: " + assetBundleData.BundleName);

                string uniformsText = assetBundle.LoadAsset("Uniforms").ToString();
                UniformDataManager.Instance.Init(uniformsText);
            }
        }

        private static void ProcessPlayerXml(AssetBundleData assetBundleData, AssetBundle assetBundle)
        {
            if (assetBundle != null && assetBundle.Contains("Players"))
            {
                CMS.DebugPrint("ProcessPlayerXml: " + assetBundleData.BundleName);

                string playerText = assetBundle.LoadAsset("Players").ToString();

                // The 1 is the data version passed to the database; every database update here
                // passes a constant 1 except the tunable loader, which reads its version from the
                // XML.
                DatabaseManager.PlayerDb.UpdatePlayers(playerText, 1, m_saveFilesToDisk);
            }
        }

        private static void ProcessEquipmentXml(AssetBundleData assetBundleData, AssetBundle assetBundle)
        {
            if (assetBundle != null && assetBundle.Contains("Equipment"))
            {
                CMS.DebugPrint("ProcessEquipmentXml: " + assetBundleData.BundleName);
                string text = assetBundle.LoadAsset("Equipment").ToString();

                DatabaseManager.EquipmentDb.UpdateFromXml(text, 1, m_saveFilesToDisk);
            }
        }

        private static void ProcessObjectivesXml(AssetBundleData assetBundleData, AssetBundle assetBundle)
        {
            // Logs the bundle name or "null" before the check, so this loader leaves a log line
            // even when it does nothing.
            Debug.Log("--> " + (assetBundle != null ? assetBundle.name : "null"));

            if (assetBundle != null && assetBundle.Contains("Objectives"))
            {
                Debug.Log("ProcessObjectivesXml: " + assetBundleData.BundleName);
                string text = assetBundle.LoadAsset("Objectives").ToString();

                ObjectivesManager.Instance.RefreshObjectivesFromXML(text);

            }
        }

        private static void ProcessConsumablesXml(AssetBundleData assetBundleData, AssetBundle assetBundle)
        {
            if (assetBundle != null && assetBundle.Contains("Consumables"))
            {
                CMS.DebugPrint("ProcessConsumablesXml: " + assetBundleData.BundleName);
                string text =
                    assetBundle.LoadAsset("Consumables").ToString();

                DatabaseManager.ConsumableDb.UpdateFromXml(text, 1, m_saveFilesToDisk);
            }
        }

        private static void ProcessLocalizationTxt(AssetBundleData assetBundleData, AssetBundle assetBundle)
        {

            // Looks assets up by each known language name rather than one fixed name, so a bundle
            // can update several languages or none.
            if (assetBundle != null)
            {
                foreach (string language in DatabaseManager.LocalizationDB.Languages)
                {
                    if (assetBundle.Contains(language))
                    {
                        Debug.Log("UPDATE LANGUAGE: " + language);
                        // The as cast yields null when the asset is missing or not a TextAsset,
                        // and Unity's bool conversion of the object then skips it.
                        TextAsset localizedText =
                            assetBundle.LoadAsset(language, typeof(TextAsset)) as
                            TextAsset;
                        if (localizedText)
                        {
                            DatabaseManager.LocalizationDB.UpdateLocalization(
                                localizedText,
                                1,
                                m_saveFilesToDisk);
                        }
                    }
                }
            }
        }

        private static void ProcessTunableXml(AssetBundleData assetBundleData, AssetBundle assetBundle)
        {
            if (assetBundle != null && assetBundle.Contains("Tunable"))
            {
                CMS.DebugPrint("ProcessTunableXml: " + assetBundleData.BundleName);
                string text = assetBundle.LoadAsset("Tunable").ToString();

                // XDocument.Parse throws on malformed text; the root must be named Tunable and
                // carry a numeric version attribute, otherwise a NullReferenceException or
                // FormatException escapes and stops the coroutine.
                XDocument xdoc = XDocument.Parse(text);
                XElement tunableElem = xdoc.Element("Tunable");

                //the tunable data version is read from the text itself
                int tunableDataVersion = System.Convert.ToInt32(tunableElem.Attribute("version").Value);

                CMS.DebugPrint("ProcessTunableXml");
                CMS.DebugPrint("ProcessTunableXml, tunableDataVersion: " + tunableDataVersion);

                // For example version="7" on the Tunable root makes this call receive 7 where the
                // other databases get 1.
                DatabaseManager.TunableDB.UpdateFromXml(text, tunableDataVersion, m_saveFilesToDisk);
            }
        }

        private static void ProcessIAPXml(AssetBundleData assetBundleData, AssetBundle assetBundle)
        {
            if (assetBundle != null && assetBundle.Contains("InAppPurchases"))
            {
                CMS.DebugPrint("ProcessIAPXml: " + assetBundleData.BundleName);
                string text =
                        assetBundle.LoadAsset("InAppPurchases").ToString();

                DatabaseManager.IAPManager.UpdateFromXml(text, 1, m_saveFilesToDisk);
            }
        }

        private static void ProcessYearsXml(AssetBundleData assetBundleData, AssetBundle assetBundle)
        {
            if (assetBundle != null && assetBundle.Contains("Years"))
            {
                CMS.DebugPrint("ProcessYearsXml: " + assetBundleData.BundleName);
                string text = assetBundle.LoadAsset("Years").ToString();

                DatabaseManager.YearDb.UpdateFromXml(text, 1, m_saveFilesToDisk);
            }
        }

        private static void ProcessStadiumsXml(AssetBundleData assetBundleData, AssetBundle assetBundle)
        {
            if (assetBundle != null && assetBundle.Contains("Stadiums"))
            {
                string text = assetBundle.LoadAsset("Stadiums").ToString();

                CMS.DebugPrint("ProcessStadiumsXml: " + assetBundleData.BundleName);
                DatabaseManager.StadiumDB.UpdateFromXml(text, 1, m_saveFilesToDisk);
            }
        }
    }
}
