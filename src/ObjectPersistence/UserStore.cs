/*
 * Keeps an in-memory list of User objects and moves it between that list and an XML document whose
 * root holds one User wrapper element with one nested User element per user. Saving runs each user
 * through XmlSerializeUser, nests the results in the template from getTemplateDocument and hands
 * the document to Encryption to write. Loading can come from an encrypted file, a TextAsset or a
 * plain file read in chunks as a coroutine, and each of these ends in LoadFromDocument, which
 * replaces the whole list. The list is the only instance state, so a load discards whatever users
 * were held or added before it. Two static tables map each mode to the stat types its career stats
 * and records use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using System.Text;
using System.IO;
using System.Globalization;

namespace ObjectPersistence
{
    public class UserStore : IUserProvider
    {
        /// <summary>
        /// Holds every user this store knows about; SaveToFile writes exactly this list and each
        /// load replaces it with a new list.
        /// </summary>
        private List<User> m_user;

        /// <summary>
        /// Starts with an empty list, so GetUsers, GetUserById and SaveToFile work before any load;
        /// saving then writes the wrapper element with no users inside it.
        /// </summary>
        public UserStore()
        {
            m_user = new List<User>();
        }

        /// <summary>
        /// Builds one User element per user, using the Select projection in SaveToFile, with the id
        /// as an attribute and everything else as child elements.
        /// </summary>
        private static XElement XmlSerializeUser(User user)
        {
            // Booleans are written as 1 or 0 and lists as comma-joined strings, so PlayersOwned
            // [3, 7, 12] becomes "3,7,12" and an empty list becomes an empty element. Floats and
            // DateTimes use the invariant culture, so 1.5 is written as "1.5" whatever the device
            // locale. LastTicketAwardTime, the rate message time and LastCheckinTime are stored as
            // 64-bit ToBinary values. GameVersion always takes User.CURRENT_VERSION rather than a
            // value read from the user. The shard, reward, inbox, card pack and objectives
            // elements come from singleton managers, not from the user argument.
            return new XElement("User",
                new XAttribute("id", user.Id),
                new XElement("Username", user.Username),
                new XElement("FirstBoot", user.FirstBoot == true ? 1 : 0),
                new XElement("UTSubmitted", user.UTSubmitted == true ? 1 : 0),
                new XElement("SendFirstCoinPurchaseEvent", user.SendFirstCoinPurchaseEvent == true ? 1 : 0),
                new XElement("SendFirstMLBuckPurchaseEvent", user.SendFirstMLBuckPurchaseEvent == true ? 1 : 0),
                new XElement("SendFirstLoginEvent", user.SendFirstLoginEvent == true ? 1 : 0),
                new XElement("SendFirstMultiplayerEvent", user.SendFirstMultiplayerEvent == true ? 1 : 0),
                new XElement("ShowTutorial", string.Join(",", Array.ConvertAll<bool, string>(user.ShowTutorial.ToArray(), x => x == true ? "1" : "0"))),
                new XElement("Currency", user.Coins),
                new XElement("SeltaLor", user.SeltaLor),
                new XElement("Tickets", user.Tickets),
                new XElement("TicketDoubler", user.TicketDoubler == true ? 1 : 0),
                new XElement("DoubleDoubler", user.DoubleDoubler == true ? 1 : 0),
                new XElement("LastTicketAwardTime", user.LastTicketAwardTime.ToBinary()),
                new XElement("RateMessageShownTime", user.LastRateMessageTime.ToBinary()),
                new XElement("RatedApp", user.HasRatedApp),
                new XElement("ViewedOnlineInfo", user.HasViewedOnlineInfo),
                new XElement("HasLoggedInWithFacebook", user.HasLoggedInWithFacebook == true ? 1 : 0),
                new XElement("HasLoggedInWithCYVERA", user.HasLoggedInWithCYVERA == true ? 1 : 0),
                new XElement("CyveraID", user.CyveraID),
                new XElement("AppleId", user.AppleId),
                new XElement("OktaId", user.OktaId),
                new XElement("CyveraFingerprint", user.CyveraFingerprint),
                new XElement("FBAccessToken", user.FBAccessToken),
                new XElement("PushToken", user.PushToken),
                new XElement("GameVersion", User.CURRENT_VERSION),
                new XElement("CountUntilAskRate", user.CountUntilAskRate),
                new XElement("PlayersOwned", string.Join(",", Array.ConvertAll<int, string>(user.PlayersOwned.ToArray(), x => x.ToString()))),
                new XElement("BatsOwned", string.Join(",", Array.ConvertAll<int, string>(user.BatsOwned.ToArray(), x => x.ToString()))),
                new XElement("CleatsOwned", string.Join(",", Array.ConvertAll<int, string>(user.CleatsOwned.ToArray(), x => x.ToString()))),
                new XElement("GlovesOwned", string.Join(",", Array.ConvertAll<int, string>(user.GlovesOwned.ToArray(), x => x.ToString()))),
                new XElement("StadiumsOwned", string.Join(",", Array.ConvertAll<int, string>(user.StadiumsOwned.ToArray(), x => x.ToString()))),
                 new XElement("StadiumUsed", user.StadiumUsed),
                User.ConsumableOwned.Serialize(user.ConsumablesOwned),
                new XElement("ConsumableSlotsUnlocked", user.ConsumableSlotsUnlocked),
                new XElement("PlayerUsed", user.PlayerUsed),
                new XElement("AltTeam", user.AltTeam),
                new XElement("EquipmentUsed", string.Join(",", Array.ConvertAll<int, string>(user.EquipmentUsed.ToArray(), x => x.ToString()))),
                new XElement("ConsumablesUsed", string.Join(",", Array.ConvertAll<int, string>(user.ConsumablesUsed.ToArray(), x => x.ToString()))),
                new XElement("Settings", string.Join(",", Array.ConvertAll<int, string>(user.Settings.ToArray(), x => x.ToString()))),
                new XElement("BonusBallCountdown", string.Join(",", Array.ConvertAll<int, string>(user.BonusBallCountdown.ToArray(), x => x.ToString()))),
                new XElement("CareerStats", 
                    new XElement("MPArcade", string.Join(",", Array.ConvertAll<float, string>(user.StatsMPArcade.ToArray(), x => x.ToString(CultureInfo.InvariantCulture)))),
                    new XElement("SPArcade", string.Join(",", Array.ConvertAll<float, string>(user.StatsSPArcade.ToArray(), x => x.ToString(CultureInfo.InvariantCulture)))),
                    new XElement("MPAuthentic", string.Join(",", Array.ConvertAll<float, string>(user.StatsMPAuthentic.ToArray(), x => x.ToString(CultureInfo.InvariantCulture)))),
                    new XElement("SPAuthentic", string.Join(",", Array.ConvertAll<float, string>(user.StatsSPAuthentic.ToArray(), x => x.ToString(CultureInfo.InvariantCulture)))
                        )),
                new XElement("RecordsAuthenticSingle", string.Join(",", Array.ConvertAll<float, string>(user.RecordsAuthenticSingle.ToArray(), x => x.ToString(CultureInfo.InvariantCulture)))),
                new XElement("RecordsAuthenticSingleTimeStamp", string.Join(",", Array.ConvertAll<DateTime, string>(user.RecordsAuthenticSingleTimeStamp.ToArray(), x => x.ToString(CultureInfo.InvariantCulture)))),
                new XElement("RecordsAuthenticMulti", string.Join(",", Array.ConvertAll<float, string>(user.RecordsAuthenticMulti.ToArray(), x => x.ToString(CultureInfo.InvariantCulture)))),
                new XElement("RecordsAuthenticMultiTimeStamp", string.Join(",", Array.ConvertAll<DateTime, string>(user.RecordsAuthenticMultiTimeStamp.ToArray(), x => x.ToString(CultureInfo.InvariantCulture)))),
                new XElement("RecordsArcadeSingle", string.Join(",", Array.ConvertAll<float, string>(user.RecordsArcadeSingle.ToArray(), x => x.ToString(CultureInfo.InvariantCulture)))),
                new XElement("RecordsArcadeSingleTimeStamp", string.Join(",", Array.ConvertAll<DateTime, string>(user.RecordsArcadeSingleTimeStamp.ToArray(), x => x.ToString(CultureInfo.InvariantCulture)))),
                new XElement("RecordsArcadeMulti", string.Join(",", Array.ConvertAll<float, string>(user.RecordsArcadeMulti.ToArray(), x => x.ToString(CultureInfo.InvariantCulture)))),
                new XElement("RecordsArcadeMultiTimeStamp", string.Join(",", Array.ConvertAll<DateTime, string>(user.RecordsArcadeMultiTimeStamp.ToArray(), x => x.ToString(CultureInfo.InvariantCulture)))),
                new XElement("LastCheckinTime", user.LastCheckinTime.ToBinary()),
                new XElement("ConsecutiveDayStreak", user.ConsecutiveDaysCount),
                new XElement("ViewedRateAppCount", user.ConsecutiveDaysCount),
                NewsEvent.ListToXElement(user.NewsEvents),
                new XElement("InventoryTutorialState", user.InventoryTutorialState.ToString()),
                new XElement("CrossboardState", user.CrossboardState.ToString()),
                new XElement("OnboardingState", user.OnboardingState.ToString()),
                ShardManager.Instance.ToXml(),
                RewardManager.Instance.ToXml(),
                InboxManager.Instance.ToXml(),
                CardPackManager.Instance.UnopenedPacksToXml(),
                ObjectivesManager.Instance.GetUserObjectives(),
                user.SerializedBundlePurchases(),
                user.SerializedEventNotifications(),
                user.SerializedUnlockedBundles(),
                user.SerializedMarketCards(),
                user.SerializeUniformsToXml(),
                user.SerializeSeasonProgressToXml()
                );
        }

        /// <summary>
        /// Hands all parsing to the User(XElement) constructor; LoadFromDocument uses it as a
        /// Select projection over each nested User element.
        /// </summary>
        private static User createUserFromElement(XElement userElement)
        {
            User user = new User(userElement);

            return user;
        }

        /// <summary>
        /// Produces a UTF-8 declaration, a comment and a root element holding one empty User
        /// wrapper. SaveToFile adds the user elements into that wrapper, which gives the
        /// root/User/User shape LoadFromDocument reads back.
        /// </summary>
        private static XDocument getTemplateDocument()
        {
            return new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("User storage"),
                    new XElement("CYVERA", new XElement("User")));
        }

        public enum eTutorialType
        {
            Controls,
            HittingAuthentic,
            HittingArcade,
            ArcadeInfo,
            DerbyInfo,
            MultiplayerMainMenuInfo,
            MultiplayerInfo,
            MultiplayerFirstDerbyRound
        }

        /// <summary>
        /// this should take care of tracking which stat in the array match the specific mode and UI to find them
        /// </summary>
        public static StatsTracker.eStatType[][][] ModeCareerStatsType = new StatsTracker.eStatType[][][]{
            new StatsTracker.eStatType [][]{ /*arcade*/
                new StatsTracker.eStatType[]{
                    StatsTracker.eStatType.HRTotal,
                    StatsTracker.eStatType.Score,
                    StatsTracker.eStatType.Pitches,
                    StatsTracker.eStatType.Swings,
                    StatsTracker.eStatType.TotalDistance,
                    StatsTracker.eStatType.GamesPlayed,
                    StatsTracker.eStatType.GamesWon,
                    StatsTracker.eStatType.GamesLost,
                    StatsTracker.eStatType.GameDuration
                },

                new StatsTracker.eStatType[]{
                    StatsTracker.eStatType.HRTotal,
                    StatsTracker.eStatType.Score,
                    StatsTracker.eStatType.Pitches,
                    StatsTracker.eStatType.Swings,
                    StatsTracker.eStatType.TotalDistance,
                    StatsTracker.eStatType.GamesPlayed,
                    StatsTracker.eStatType.GameDuration,
                    StatsTracker.eStatType.TotalHRDistance,
                    StatsTracker.eStatType.CoinsEarned,
                    StatsTracker.eStatType.BallsHit,
                    StatsTracker.eStatType.FoulBalls
                }
            },

            new StatsTracker.eStatType [][]{/*auth*/
                new StatsTracker.eStatType[]{
                    StatsTracker.eStatType.HRTotal,
                    StatsTracker.eStatType.Pitches,
                    StatsTracker.eStatType.Swings,
                    StatsTracker.eStatType.TotalDistance,
                    StatsTracker.eStatType.GamesPlayed,
                    StatsTracker.eStatType.GamesWon,
                    StatsTracker.eStatType.GamesLost,
                    StatsTracker.eStatType.GameDuration,
                    StatsTracker.eStatType.PositionTotal
                },

                new StatsTracker.eStatType[]{
                    StatsTracker.eStatType.HRTotal,
                    StatsTracker.eStatType.Pitches,
                    StatsTracker.eStatType.Swings,
                    StatsTracker.eStatType.TotalDistance,
                    StatsTracker.eStatType.GamesPlayed,
                    StatsTracker.eStatType.GamesWon,
                    StatsTracker.eStatType.GamesLost,
                    StatsTracker.eStatType.GameDuration          
                }
            }
        };

        /// <summary>
        /// this should take care of tracking which stat in the array match the specific records and UI to find them
        /// </summary>
        public static StatsTracker.eStatType[][][] ModeRecordType = new StatsTracker.eStatType[][][]{
            new StatsTracker.eStatType [][]{ /*arcade*/
                new StatsTracker.eStatType[]{
                    StatsTracker.eStatType.HRTotal,
                    StatsTracker.eStatType.HRStreak,
                    StatsTracker.eStatType.LongestHR,
                    StatsTracker.eStatType.Score,
                    StatsTracker.eStatType.Placed,
                    StatsTracker.eStatType.TotalDistance
                },

                new StatsTracker.eStatType[]{
                    StatsTracker.eStatType.HRTotal,
                    StatsTracker.eStatType.HRStreak,
                    StatsTracker.eStatType.LongestHR,
                    StatsTracker.eStatType.Score,
                    StatsTracker.eStatType.TotalDistance
                }
            },

            new StatsTracker.eStatType [][]{/*auth*/
                new StatsTracker.eStatType[]{
                    StatsTracker.eStatType.HRTotal,
                    StatsTracker.eStatType.HRStreak,
                    StatsTracker.eStatType.LongestHR,
                    StatsTracker.eStatType.Placed,
                    StatsTracker.eStatType.TotalDistance
                },

                new StatsTracker.eStatType[]{
                    StatsTracker.eStatType.HRTotal,
                    StatsTracker.eStatType.HRStreak,
                    StatsTracker.eStatType.LongestHR,
                    StatsTracker.eStatType.Placed,
                    StatsTracker.eStatType.TotalDistance
                }
            }
        };

        /// <summary>
        /// The mode is set before the load is attempted and is not restored afterward, so it still
        /// applies to later Encryption calls such as the one in SaveToFile.
        /// </summary>
        public bool LoadFromFile(string pathToFile, Encryption.eEncryptionMode mode)
        {
            Encryption.SetEncryptionMode(mode);
            return LoadFromFile(pathToFile);
        }

        /// <summary>
        /// Returns true only when decryption yields a document and LoadFromDocument finishes
        /// without throwing. Any exception, such as a missing file, bad XML or a missing root,
        /// becomes false instead of propagating.
        /// </summary>
        public bool LoadFromFile(string pathToFile)
        {
            bool success = true;

            XDocument userXml = null;

            try
            {
                // If this returns null, LoadFromDocument throws on the null document before the
                // check below runs, and the catch turns that into false.
                userXml = Encryption.DecryptAndLoadXDocument(pathToFile);

                LoadFromDocument(userXml);

                if (userXml == null)
                    success = false;
            }
            catch (System.Exception)
            {
                // When the failure happens before LoadFromDocument assigns the list, m_user keeps
                // the users it held before the call.
                success = false;
            }

            // Both conditions are checked, so a null document reports failure even if no exception
            // had set success to false.
            return userXml != null && success;
        }

        /// <summary>
        /// Parses the asset text as plain XML with no decryption. Parse and load exceptions reach
        /// the caller, unlike in LoadFromFile.
        /// </summary>
        public void LoadFromTextAsset(TextAsset asset)
        {
            XDocument userDocument = XDocument.Parse(asset.text, LoadOptions.None);

            LoadFromDocument(userDocument);
        }

        /// <summary>
        /// Load as coroutine is a unity specific calling method, and differs between platforms.
        /// </summary>
        public IEnumerator LoadAsCoroutine(string pathToFile)
        {
            // The file is read as plain text with no decryption, at most 10240 characters per
            // step. A 25,000-character file takes three reads and three yields before parsing.
            char[] buffer = new char[10240];
            StringBuilder fileText = new StringBuilder();
            XDocument userDocument = null;
            StreamReader fileReader = new StreamReader(pathToFile);
            while (fileReader.Peek() > -1)
            {
                Array.Clear(buffer, 0, 10240);
                int charsRead = fileReader.Read(buffer, 0, 10240);
                // Only charsRead characters are appended, so a short final read never adds
                // characters left in the buffer from an earlier chunk.
                fileText.Append(buffer, 0, charsRead);
                // Yielding after each chunk spreads the read over several frames when the caller
                // runs this as a coroutine.
                yield return null;
            }
            fileReader.Close();
            fileReader.Dispose();
            // Parsing and loading happen in the last step without a yield, and any exception here
            // propagates out of the coroutine.
            userDocument = XDocument.Parse(fileText.ToString(), LoadOptions.None);
            LoadFromDocument(userDocument);
        }

        public void SaveToFile(string pathToFile)
        {
            List<XElement> list;
            XDocument userDocument;

            // Serializes users in list order, so the saved file keeps the order the list holds.
            list = m_user.Select(XmlSerializeUser).ToList();
            userDocument = getTemplateDocument();
            // Adds the users inside the template's wrapper element, not directly under the root,
            // which matches the path LoadFromDocument reads.
            userDocument.Element("CYVERA").Element("User").Add(list.ToArray());

            // Writes with whatever encryption mode Encryption currently holds, for example one set
            // earlier by the two-argument LoadFromFile.
            Encryption.EncryptAndSaveXDocument(userDocument, pathToFile);
        }

        /// <summary>
        /// Returns a new list holding the same User references. A caller can add or remove entries
        /// without changing the store, but changes made to a User object are seen by the store.
        /// </summary>
        public List<User> GetUsers()
        {
            return m_user.Select(user => user).ToList();
        }

        /// <summary>
        /// Returns the first user with a matching id, or null when none matches or the list is
        /// empty.
        /// </summary>
        public User GetUserById(int id)
        {
            return m_user.Where(user => user.Id == id).ToList().FirstOrDefault();
        }

        /// <summary>
        /// Returns one more than the highest id in use, or 0 when there are no users. With ids 0, 4
        /// and 2 it returns 5, so gaps left by missing ids are not reused.
        /// </summary>
        private int getNextId()
        {
            int maxId = -1;

            if (m_user.Count() > 0)
            {
                maxId = m_user.Select(user => user.Id).Max();
            }

            return maxId + 1;
        }

        /// <summary>
        /// Reads the root's first User wrapper and turns each nested User element into a User,
        /// replacing the whole list. A document with a different root name, or no wrapper element,
        /// makes this throw before m_user is assigned.
        /// </summary>
        private void LoadFromDocument(XDocument document)
        {
            m_user = document.Element("CYVERA").Elements("User").First().Elements("User").Select(createUserFromElement).ToList();
        }
    }
}
