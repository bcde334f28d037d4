/*
 * Builds achievement definitions from an XML TextAsset and keys them by id. The definitions are
 * wrapped with player progress counters in AchievementsData, which AchievementsStore persists to
 * achievements.bin under persistentDataPath. Awake must set the path before Init runs. Init
 * optionally deletes the save and parses the XML once, guarded by a loaded flag. It then restores
 * saved progress, or raises InitializeValues when no save exists. Progress can also be exported as
 * a compact JSON array and imported back, with the import saved at once.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectPersistence
{
    /// <summary>
    /// Holds the per-player state that AchievementsStore reads and writes; the constructor does not
    /// set AchievementsDataGroup, which AchievementsDB.LoadAchievementsData assigns, so Print needs
    /// that to have happened first.
    /// </summary>
    public class AchievementsData
    {
        public Dictionary<string, AchievementDataGroup> AchievementsDataGroup { get; set; }

		public int 		MultiplayerWinStreak;						// Win streak in multiplayer games

		public DateTime	LastDatePlayed;								// Last date the player has played the game
		public int		ConsecutiveDaysPlayed;						// Number of consecutive days played;

		public List<int> UniqueConsumablesUsed;						// Used to check for unique consumables for an achievement

        public AchievementsData()
        {
			MultiplayerWinStreak = 0;

			LastDatePlayed = DateTime.MinValue;
			ConsecutiveDaysPlayed = 0;

			UniqueConsumablesUsed = new List<int>();
		}

		public void Print()
		{
			foreach (AchievementDataGroup achievements in AchievementsDataGroup.Values)
			{
				achievements.Print();
			}
		}
	}

	/// <summary>
	/// One achievement: ID through GooglePlayID come from the XML definition, while CurrentStep,
	/// Unlocked, Collected and NewFeedback are progress that is saved, exported and imported.
	/// </summary>
	public class AchievementDataGroup
	{
		public AchievementDataGroup()
		{
		}

		public string ID			{ get; set; }
		public string Title			{ get; set; }
		public string Description	{ get; set; }
		public int Reward			{ get; set; }
		public DerbyReward.eType RewardType { get; set; }
		public bool Incremental		{ get; set; }
		public float Steps			{ get; set; }
		public string Icon			{ get; set; }
		public string GameCenterID	{ get; set; }
		public string GooglePlayID	{ get; set; }
		public float CurrentStep    { get; set; }
		public bool Unlocked { get; set; }
		public bool Collected		{ get; set; }
		public bool NewFeedback     { get; set; }

		public void Print()
		{
			Debug.Log(string.Format("*** Achievement {0} {1} ({2}) rewards {3} {4}. {5}. {6}. {7}. {8}.",
				ID, Title, Description, Reward, RewardType.ToString(), Incremental ? string.Format("Incremental, {0} of {1}.", Steps.ToString(), CurrentStep.ToString()) : "Not incremental", Unlocked ? "Unlocked" : "Locked", NewFeedback ? "NewFeedback" : "Not New", Icon));
		}
	}

	public class AchievementsDB : MonoBehaviour {

        [SerializeField] private bool debugLogLoadedAchievements = true;
        [SerializeField] private TextAsset achievementsXml;

        private string m_saveFileLocation;
        private AchievementsData m_achievementsData;
        private bool m_achievementsDataLoaded;
        private bool m_saveDataLoaded;
        private bool m_initializeValues;

        /// <summary>
        /// Sets the save path that Init, FactoryReset, LoadFromFile and Save all use.
        /// </summary>
        void Awake()
        {
            this.m_saveFileLocation = Application.persistentDataPath + "/achievements.bin";
        }

        public void Init(bool overwrite)
        {
            // Deleting the save first makes File.Exists below false, so an overwrite always ends
            // with InitializeValues set and definitions parsed fresh with zero progress.
            if (overwrite)
            {
                FactoryReset(false);
            }
            // Must precede LoadFromFile so the data object exists; when definitions are already
            // loaded, parsing is skipped and the file is read again into the existing objects.
            LoadAchievementsData();
            if (debugLogLoadedAchievements)
            {
            }

            if (File.Exists(this.m_saveFileLocation))
            {
                LoadFromFile();
            }
            else
            {
                m_initializeValues = true;
            }

            if (this.debugLogLoadedAchievements)
            {
                this.m_achievementsData.Print();
            }
        }

        public AchievementDataGroup GetAchievement(string id)
        {
            AchievementDataGroup achievement = null;
            // TryGetValue leaves the out value null for an unknown id, so callers get null rather
            // than an exception.
            if (!this.m_achievementsData.AchievementsDataGroup.TryGetValue(id, out achievement))
            {
            }

            return achievement;
        }

        public List<AchievementDataGroup> GetAllAchievements()
        {
            // The list is new but holds the same objects, so changing an element changes the
            // stored achievement.
            return this.m_achievementsData.AchievementsDataGroup.Values.ToList();
        }

        public Dictionary<string, AchievementDataGroup> GetAllAchievementsDict()
        {
            return this.m_achievementsData.AchievementsDataGroup;
        }

        public int GetNewFeedbackCount() {
            return this.m_achievementsData.AchievementsDataGroup.Values.Count(ach =>
            {
                return ach.NewFeedback == true;
            });
        }

        public void ResetNewFeedback()
        {
            foreach (AchievementDataGroup ach in this.m_achievementsData.AchievementsDataGroup.Values) 
            {
                ach.NewFeedback = false;
            }
        }
		
		public int MultiplayerWinStreak
		{
			set { m_achievementsData.MultiplayerWinStreak = value; }
			get { return m_achievementsData.MultiplayerWinStreak; }
		}

		public DateTime LastDatePlayed
		{
			set
			{
				m_achievementsData.LastDatePlayed = value;
			}
			get { return m_achievementsData.LastDatePlayed; }
		}
		
		public int ConsecutiveDaysPlayed
		{
			set
			{
				m_achievementsData.ConsecutiveDaysPlayed = value;
			}
			get { return m_achievementsData.ConsecutiveDaysPlayed; }
		}

		public bool InitializeValues
		{
			set { m_initializeValues = value; }
			get { return m_initializeValues; }
		}

		public bool IsConsumableUsedUnique(int consumableId)
		{
			// Records the id as a side effect: true comes back only on the first call for an id
			// once onboarding has reached ONBOARD_CHAMP_UPGRADES_4, and calls before that stage
			// record nothing, so the id can still count later.
			bool isUnique = false;
			// Only count as unique after tutorial is complete to prevent unlocking the golden champ achievement through tutorial
			if (!m_achievementsData.UniqueConsumablesUsed.Contains(consumableId) && DatabaseManager.ActiveUser.OnboardingState >= User.OnboardingStateTypes.ONBOARD_CHAMP_UPGRADES_4)
			{
				m_achievementsData.UniqueConsumablesUsed.Add(consumableId);
				isUnique = true;
			}

			return isUnique;
		}
        
        private void LoadAchievementsData()
        {
            if (!this.m_achievementsDataLoaded)
            {
                // The flag is set before parsing, so if the XML throws, later calls do not retry
                // until FactoryReset clears it.
                this.m_achievementsDataLoaded = true;

                XDocument doc = XDocument.Parse(achievementsXml.text, LoadOptions.None);
				XElement achievements = doc.Element("Achievements");
                // ToDictionary keys by ID and throws on a repeated id, which aborts the whole
                // load.
                Dictionary<string, AchievementDataGroup> achievementDataGroup = achievements.Elements("Achievement").Select(achievementGroup => CreateAchievementGroup(achievementGroup)).ToDictionary(a=> a.ID);
                
                this.m_achievementsData = new AchievementsData();
                this.m_achievementsData.AchievementsDataGroup = achievementDataGroup;
            }
        }

        private AchievementDataGroup CreateAchievementGroup(XElement achElement)
        {
            // Every listed child element is required, since a missing one makes .Value throw;
            // Incremental is true only for the exact text "1", and RewardType must name an enum
            // member with matching case or Enum.Parse throws.
            AchievementDataGroup achItem = new AchievementDataGroup()
            {
                ID = achElement.Attribute("id").Value,
                Title = achElement.Element("Title").Value,
                Description = achElement.Element("Description").Value,
                Reward = Convert.ToInt32(achElement.Element("Reward").Value),
                RewardType = (DerbyReward.eType) Enum.Parse(typeof(DerbyReward.eType),achElement.Element("RewardType").Value),
                Incremental = achElement.Element("Incremental").Value == "1" ? true : false,
				Steps = Convert.ToSingle(achElement.Element("Steps").Value),
                Icon = achElement.Element("Icon").Value,
                GameCenterID = achElement.Element("GameCenterID").Value,
                GooglePlayID = achElement.Element("GooglePlayID").Value,
                CurrentStep = 0f,
                Unlocked = false,
                NewFeedback = false           
                };
            return achItem;
        }

        public void FactoryReset(bool backup)
        {
            if (backup)
            {
                // File.Move throws if no save file exists, whereas File.Delete below does nothing
                // for a missing file.
                File.Move(this.m_saveFileLocation, DatabaseManager.FormatFileForBackup(this.m_saveFileLocation));
            }
            else
            {
                File.Delete(this.m_saveFileLocation);
            }

            // Only the definitions are marked for reparsing; the in-memory data stays until the
            // next Init replaces it.
            this.m_achievementsDataLoaded = false;
        }

        public void ForceResetData()
        {
            this.FactoryReset(false);
            // With the file gone, Init rebuilds definitions from the XML and sets
            // InitializeValues, leaving all progress at zero.
            this.Init(false);
        }

        public bool IsValid()
        {
            bool validFile = true;
            try
            {
                // Valid means Init finishes without throwing, from either XML parsing or
                // AchievementsStore; the check also loads the data as a side effect.
                Init(false);
            }
            catch(Exception)
            {
                validFile = false;
            }
            return validFile;
        }

        public string CurrentAchievementsString()
        {
            List<List<object>> achievementsList = new List<List<object>>();

            foreach(var item in this.m_achievementsData.AchievementsDataGroup)
            {
                var a = item.Value;
                // Only achievements with some progress are exported, each as [id, unlocked 0/1,
                // currentStep, collected 0/1], e.g. ["a1",1,3,0] for one unlocked at step 3 and
                // not yet collected.
                if (a.Unlocked || (a.CurrentStep > 0))
                {
                    achievementsList.Add(new List<object>() { a.ID, a.Unlocked ? 1 : 0, a.CurrentStep, a.Collected ? 1 : 0 });
                }
            }

            return Json.Serialize(achievementsList);
        }

        public void ParseAchievementsFromString(string achievementString)
        {
            Debug.Log("Achievements: " + achievementString);
            List<object> achievementsList = Json.Deserialize(achievementString) as List<object>;
            Debug.Log(achievementsList.GetType());
            foreach(object achievement in achievementsList)
            {
                List<object> achievementComponent = (List<object>)achievement;
                // Entries with fewer than three values are skipped.
                if (achievementComponent.Count < 3)
                {
                    continue;
                }
                try
                {
                    var achievementId = achievementComponent[0].ToString();
                    // Values go through ToString before parsing so any numeric type the
                    // deserializer returns is accepted; unlocked is true only for 1, and a failed
                    // parse logs an error and skips just that entry.
                    var unlocked = int.Parse(achievementComponent[1].ToString()) == 1;
                    var currentStep = float.Parse(achievementComponent[2].ToString());
                    // A three-value entry has no collected flag and copies unlocked, so ["a1",1,3]
                    // imports as collected.
                    var collected = (achievementComponent.Count < 4) ? unlocked : int.Parse(achievementComponent[3].ToString()) == 1;
                    // Ids absent from the loaded definitions are ignored.
                    if (this.m_achievementsData.AchievementsDataGroup.ContainsKey(achievementId))
                    {
                        this.m_achievementsData.AchievementsDataGroup[achievementId].Unlocked = unlocked;
                        this.m_achievementsData.AchievementsDataGroup[achievementId].CurrentStep = currentStep;
                        this.m_achievementsData.AchievementsDataGroup[achievementId].Collected = collected;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.Message);
                }
               
            }

            // Saves even when no entry changed anything.
            this.Save();
        }

        public void LoadFromFile()
        {
            AchievementsStore.LoadFromFile(this.m_saveFileLocation, this.m_achievementsData);
        }

        public void Save()
        {
            AchievementsStore.SaveToFile(this.m_saveFileLocation, this.m_achievementsData);
        }
	}
}
