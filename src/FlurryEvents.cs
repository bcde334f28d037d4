using System.Collections.Generic;

/// <summary>
/// Analytics event names and parameter keys for the Flurry SDK. The string values are what the
/// service records. Changing one starts a new series apart from data already logged under the old
/// text, while renaming a field does not. The fields are static but neither const nor readonly, so
/// any code can overwrite them at runtime.
/// </summary>
public class FlurryEvents
{
	public static string Key_iOS = "YOUR_FLURRY_IOS_KEY";
	public static string Key_Android = "YOUR_FLURRY_ANDROID_KEY";

	public static string Key_Test = "YOUR_FLURRY_TEST_KEY";
	public static string Key_Test_Android = "YOUR_FLURRY_TEST_ANDROID_KEY";
	public static bool FLURRY_TEST = false;   //set to false when pushing live (unless you want everything logged)
	public static bool ENABLE_DEBUG = false;


	/* Screen View Events
     * 
     * Logging every screen the user visits
     * 
     */
	public static string Leaderboards = "VIEW_Leaderboards";
	/// <summary>
	/// Each screen has its own view event per mode, so Arcade, Derby and Multiplayer visits to the
	/// same screen are counted apart.
	/// </summary>
	public static string SplashScreen = "VIEW_Splash_Screen";
	public static string MainMenu = "VIEW_Main_Menu";
	public static string StadiumSelectArcade = "VIEW_Arcade_Stadium_Select";
	public static string StadiumSelectDerby = "VIEW_Derby_Stadium_Select";
	public static string Options = "VIEW_Options";
	public static string Credits = "VIEW_Credits";
	public static string HelpMenu = "VIEW_Help";
	public static string Terms = "VIEW_Terms";
	public static string Stats = "VIEW_Stats";
	public static string Achievements = "VIEW_Achievements";
	public static string Coins_Store 	= "VIEW_Coins_Store";
	public static string SeltaLor_Store 	= "VIEW_SeltaLor_Store";
	public static string Tickets_Store 	= "VIEW_Tickets_Store";
	public static string InventoryArcade = "VIEW_Arcade_Inventory";
	public static string InventoryDerby = "VIEW_Derby_Inventory";
	public static string InventoryDerbyMP = "VIEW_Multiplayer_Inventory";
	public static string InventoryDerbyMP_PlayerSelect = "VIEW_Multiplayer_Inventory_Player_Select";
	public static string MPGameList	= "VIEW_MPGameList";

	public static string PostMatchResultsArcade = "VIEW_Arcade_PostMatchResults";
	public static string PostMatchResultsDerby = "VIEW_Derby_PostMatchResults";
	public static string PostMatchResultsDerbyMP = "VIEW_Multiplayer_PostMatchResults";

	public static string PauseMenuArcade = "VIEW_Arcade_PauseMenu";
	public static string PauseMenuDerby = "VIEW_Derby_PauseMenu";
	public static string PauseMenuDerbyMP = "VIEW_Multiplayer_PauseMenu";

	public static string RoundResults = "VIEW_RoundResults";
	public static string RoundResultsMP = "VIEW_Multiplayer_RoundResults";

	//popups

	public static string RateApp = "RATEAPP_Popup_Viewed";
	public static string RateAppOption = "RATEAPP_Option";
	public static string RateApp_Never = "RATEAPP_Never";
	public static string RateApp_NotNow = "RATEAPP_Not_Now";
	public static string RateApp_Now = "RATEAPP_Now";
	public static string RateApp_TimesViewed = "RATEAPP_Times_Viewed";

	public static string DoubleRewards = "DOUBLE_REWARDS_Popup";
	public static string DoubleRewardsOption = "DOUBLE_REWARDS_Option";
	public static string DoubleRewards_PopupViewed = "DOUBLE_REWARDS_Popup_Viewed";
	public static string DoubleRewards_NoThanks = "DOUBLE_REWARDS_No_Thanks";
	public static string DoubleRewards_Yes = "DOUBLE_REWARDS_Yes";

	/* Objective Actions
     * 
     * Logging Objective Actions
     * 
     */


	//objective actions
	
	//objective info
	public static string SkipObjective = "OBJECTIVES_Skip_Objective";
	public static string CompleteObjective = "OBJECTIVES_Complete_Objective";
	
	public static string ObjectiveName = "OBJECTIVES_Objective_Name";
	public static string ObjectiveDesc = "OBJECTIVES_Objective_Description";
	public static string ObjectiveDifficulty = "OBJECTIVES_Objective_Difficulty";
	public static string ObjectiveRepValue = "OBJECTIVES_Objective_Repitition_Value";
	public static string ObjectiveSequence = "OBJECTIVES_Objective_Sequence";
	public static string ObjectiveMagnitude = "OBJECTIVES_Objective_Magnitude";
	public static string ObjectiveReward = "OBJECTIVES_Objective_Reward";
	public static string ObjectiveRewardType = "OBJECTIVES_Objective_RewardType";
	public static string ObjectiveSkipCost = "OBJECTIVES_Objective_Skip_Cost";
	public static string ObjectiveSkipCostType = "OBJECTIVES_Objective__Skip_Cost_Type";
	public static string ObjectivePercComp = "OBJECTIVES_Objective_Percent_Complete";
	public static string ObjectiveStadium = "OBJECTIVES_Objective_Stadium";

	/* Achievement Actions
     * 
     * Logging Achievement Actions
     * 
     */

	//achievement info
	public static string AchievementEarned = "ACHIEVEMENTS_Earned_Achievement";
	public static string AchievementName = "ACHIEVEMENTS_Achievement_Name";
	
	
	/* Game Start
     * 
     * game mode entry point and other
     * 
     */
	public static string GameModeEvent = "GAMEMODE_Mode";
	
	//if Arcade
	public static string Arcade_Target = "ARCADE_Arcade_Target";
	public static string Arcade_Target_PName = "ARCADE_Target_Name";
	
	//if derby
	public static string Round_Finished = "DERBY_Round_Finished";
	public static string Game_Finished_PType = "DERBY_Game_Type";
	public static string Game_Finished_PMulti = "DERBY_Multiplayer";
	
	
	/* Game End/Round End/game events
     * 
     * The end state of a game mode and other
     * game events 
     * 
     */
	public static string Game_Finished = "GAMEPLAY_Game_Finished";
	public static string Game_Started = "GAMEPLAY_Game_Started";
	
	public static string Game_ID = "UNQIUEID_Game_ID";
	
	//arrive only if Arcade / Game ends -- Arcade and derby We only collect stats if the game is completed.
	public static string Game_Finished_Stats = "STATS_Game_Finished_Stats";
	
	//arrive only if derby / Round ends
	public static string Round_Finished_Stats = "STATS_Round_Finished_Stats";
	
	public static string Game_Finished_Stats_PHomeRuns = "STATS_Home_Runs";
	public static string Game_Finished_Stats_PHRStreak = "STATS_HR_Streak";
	public static string Game_Finished_Stats_PHRLongest = "STATS_Longest_HR";
	public static string Game_Finished_Stats_PPlace = "STATS_Place";
	
	//rewards earned
	public static string Game_Finished_Stats_PCoinsEarned = "STATS_Coins_Earned";
	public static string Game_Finished_Stats_PSeltaLorEarned = "STATS_SeltaLor_Earned";
	public static string Game_Finished_Stats_PTicketsEarned = "STATS_Tickets_Earned";
	
	//may not be used
	public static string Game_Finished_Stats_PDuration = "STATS_Duration";
	public static string Game_Finished_Stats_PScore = "STATS_Score";
	public static string Game_Finished_Stats_FoulBalls = "STATS_Foul_Balls";
	
	
	/* Controls
     * 
     * different control settings for the game
     * 
     */
	public static string Controls = "CONTROLS_ValueSet";
	public static string Controls_PType = "CONTROLS_Type";   //dpad/stick? 
	public static string Controls_PFrom = "CONTROLS_From";  //Options, Pause
	
	
	/* Ads
     * 
     * In game Ad impressions
     * 
     */
	public static string Ad_Clicked = "ADS_Ad_Clicked";
	public static string Ad_Clicked_PName = "ADS_Name";
	public static string Ad_Clicked_PAddress = "ADS_Address";
	
	/// <summary>
	/// Ad served reuses the ad clicked parameter keys, so both events report name and address under
	/// the same keys. Static initializers run in declaration order, so moving these above the
	/// fields they copy would leave them null.
	/// </summary>
	public static string Ad_Served_PName 	= Ad_Clicked_PName; 
	public static string Ad_Served_PAddress = Ad_Clicked_PAddress; 
	
	public static string Ad_Served = "ADS_Ad_Served";
	public static string Ad_Unavailable = "ADS_Ad_Unavailable";
	public static string Ad_ProviderName = "Ad_ProviderName";

	
	/* IAP Custom
     * 
     * this section records general purchase 
     * information
     */
	public static string Purchase = "MILESTONE_ITEM_Purchase";
	public static string Purchase_PCostType = "MILESTONE_ITEM_Cost_Type";
	public static string Purchase_PCost = "MILESTONE_ITEM_Cost";
	public static string Purchase_PItemName = "MILESTONE_ITEM_Name";
	public static string Purchase_PAmount = "MILESTONE_ITEM_Amount";
	
	public static string Doubler_More_Info = "Doubler_More_Info";
	/// <summary>
	/// This has the same text as Name further down, so the service cannot tell the two parameters
	/// apart.
	/// </summary>
	public static string Doubler_More_Info_PName = "Name";
	
	/* IAP Real Money (IAP)
     * 
     * this section records information relevant to 
     * users when they are about to purchase real money
     * purchases.
     */
	
	public static string CurrentScreen = "IAP_Current_Screen";  //basically the screen they are currently on when making an IAP
	
	//all actions for an IAP to occur
	public static string IAP_Initiated 	= "IAP_Initiated";
	public static string IAP_Confirmed 	= "IAP_Confirmed";
	public static string IAP_Cancelled 	= "IAP_Cancelled";
	
	//parms
	public static string IAP_PId 		= "IAP_Id";
	public static string IAP_PPrice		= "IAP_Price";
	public static string IAP_PAmount 	= "IAP_Amount";
	public static string IAP_PStore		= "IAP_Store"; //Google or Apple
	public static string IAP_PName		= "IAP_Name";
	public static string IAP_PSeltaLor	= "IAP_SeltaLor";
	public static string IAP_PCoins		= "IAP_Coins";
	public static string IAP_PGameType	= "IAP_Game_Type";
	public static string IAP_PMulti		= "IAP_Multi_Player";
	
	
	//Flags to determine if the system should increment the first purchase event counts
	public static string FirstPurchaseAfterMLBuck	= "IAP_First_Purchase_After_MLBuckIAP";
	public static string FirstPurchaseAfterCoin	= "IAP_First_Purchase_After_CoinIAP";
	
	public static string IAP_PlayerPurchase		= "IAP_PlayerPurchase";
	public static string IAP_PlayerName			= "IAP_PlayerName";
	public static string IAP_Cost				= "IAP_Cost";
	
	/* User Data/GamePlay Scenario
     * 
     * This section records the relevant info to the
     * user session. 
     * 
     */
	public static string User_Time_Played = "USER_DATA_Time_Played"; //length of session
	public static string Stadium = "USER_DATA_Stadium";  //stadium they played at
	public static string PlayerUsed = "USER_DATA_Player_Used";  //player they used in the session
	public static string PlayerYear = "USER_DATA_Player_Year";  //player era used
	public static string UserDataMismatch = "USER_DATA_Mismatch";  //when there is a Data mismatch at post call

	
	/* Player Equipment Log Action
     * 
     * This section records the relevant info to the
     * user player equipment, used for tracking this data
     * 
     */
	public static string PlayerEquip_Bat = "PLAYEREQUIP_Bat";
	public static string PlayerEquip_Cleats = "PLAYEREQUIP_Cleats";
	public static string PlayerEquip_Gloves = "PLAYEREQUIP_Gloves";
	public static string PlayerEquip_PassiveBoost = "PLAYEREQUIP_PassiveBoost";
	public static string PlayerEquip_ActiveBoost = "PLAYEREQUIP_ActiveBoost";
	public static string PlayerEquip_Player = "PLAYEREQUIP_Player";
	public static string PlayerEquip_Id = "PLAYEREQUIP_Id";
	public static string PlayerEquip_Name = "PLAYEREQUIP_Name";
	
	/* User Milestones
     * 
     * Levels, ranks, free monthly partner rewards, IAP Purchases
     * 
     */

	//Level Up
	public static string Milestone_Level = "MILESTONE_Level_Up"; //when the level ups
	public static string Level = "LEVEL_Level";	
	public static string LevelDistance = "LEVEL_Distance_To_Level";
	
	public static string RankDistance = "RANK_Distance_To_Level";
	
	//Rank Up
	public static string Milestone_Rank = "MILESTONE_Rank_Up";
	public static string Rank = "RANK_Rank";
	
	//Change Player
	public static string Change_Player = "MILESTONE_Change_Player";

	/* Player Login
     * 
     * The success / fail rate when users login to the app,
     * The goal here is to find areas we can improve success rates
     * 
     */
	
	//Successfull First Login
	public static string FirstLogin = "LOGIN_First_Login";
	
	//Login Attempt
	public static string LoginAttempt = "LOGIN_Attempt";
	public static string LoginFailed = "LOGIN_Failed";
	public static string LoginFailReason = "LOGIN_Failure_Reason";  //timeout/noconnection/failedLogin
	
	//Login Timeout Error
	public static string ConnectionTimeout = "CONNECTION_Timeout";
	
	//No Connection Error
	public static string ConnectionFailure = "CONNECTION_Failure";
	
	//Login Fail -- Failed to create account
	public static string AccountCreationFailed = "CONNECTION_Creation_Failed";
	
	//Successfull Login
	public static string LoginConfirmed = "LOGIN_Confirmed";
	public static string LoginMethod = "LOGIN_Method";  //Facebook for CYVERA Account
	public static string Facebook = "LOGIN_Facebook";
	public static string CYVERAAccount = "LOGIN_CYVERA_Account";
	public static string CreateAccount = "ACCOUNT_Create_Account";
	
	
	/************************************
	 * 
	 * Multiplayer
	 * 
	 ************************************/
	
	public static string MultiplayerGame  = "MULTIPLAYER_Game";
	public static string FirstMultiplayer  = "MULTIPLAYER_First_Session";
	
	//reward action
	public static string MultiplayerCollectReward  = "MULTIPLAYER_Collect_Reward";
	
	//replay round action
	public static string MultiplayerReplayRound  = "MULTIPLAYER_Replayed_Round";
	public static string MultiplayerTimeLimit  = "MULTIPLAYER_Time_Limit";
	public static string MultiplayerTimeRemaining  = "MULTIPLAYER_Time_Remaining";
	public static string MultiplayerRoundNum  = "MULTIPLAYER_Round_Number";
	public static string MultiplayerReplayCost  = "MULTIPLAYER_Replay_Cost";

	//main screen trip
	public static string MultiplayerCurrPlace  = "MULTIPLAYER_Current_Place";
	public static string MultiplayerScore  = "MULTIPLAYER_Current_Score";
	public static string MultiplayerReplacedScore  = "MULTIPLAYER_Replaced_Score";
	
	public static string MultiplayerRealOppNum  = "MULTIPLAYER_Number_Real_Players";
	
	//game completion
	public static string MultiplayerRoundScore = "MULTIPLAYER_Round_Score";
	public static string MultiplayerRoundPlace = "MULTIPLAYER_Round_Place";


	//onboarding
	public static string OnboardingPlayerPurchased  = "ONBOARDING_Player_Purchased";
	public static string PlayerCost  = "ONBOARDING_Player_Cost";
	public static string TimeSpent  = "ONBOARDING_Time_Spent_Choosing";

	//daily reward
	//o streak bonus: how many days are they keeping up?
	//o streak bonus: how many times has their streak been broken?
	//o streak bonus: what/how much reward did they get for their streak

	public static string DailyReward  = "DAILYREWARD_Reward_Claimed";
	public static string DailyReward_Streak  = "DAILYREWARD_Reward_Streak";
	public static string DailyReward_Broken  = "DAILYREWARD_Reward_Streak_Broken";
	public static string DailyReward_RewardType  = "DAILYREWARD_Reward_Type";		//xp boost or level up?
	public static string DailyReward_Reward_Value  = "DAILYREWARD_Reward_Value";	//level number
	
	//interstitial clicks
	public static string Interstitial_View = "Interstitial_View";
	public static string Interstitial_Click = "Interstitial_Click";
	public static string Interstitial_URL = "Interstitial_URL";
	public static string Interstitial_ImageName = "Interstitial_ImageName";
	
	//interstitial in page pip
	public static string Interstitial_PipClick = "Interstitial_PipClick";
	
	//promo code Events
	public static string PromoCode_Submit = "PromoCode_Submit";
	public static string PromoCode_Success = "PromoCode_Success";
	public static string PromoCode_Invalid = "PromoCode_Invalid";
	public static string PromoCode_Expired = "PromoCode_Expired";
	public static string PromoCode_Used = "PromoCode_Used"; 
	public static string PromoCode_Code = "PromoCode_Code"; 
	public static string PromoCode_CampaignKey = "PromoCode_CampaignKey"; 

	//multiplayer
	public static string Multiplayer_TryEnterGame = "Multiplayer_TryEnterGame";
	public static string Multiplayer_CancelGameQueue = "Multiplayer_CancelGameQueue";
	public static string Multiplayer_GameQueueTimeout = "Multiplayer_GameQueueTimeout";
	public static string Multiplayer_GameCreated = "Multiplayer_GameCreated";
	public static string Multiplayer_GameTimeout = "Multiplayer_GameTimeout";
	public static string Multiplayer_GameStarted = "Multiplayer_GameStarted";
	public static string Multiplayer_GameComplete = "Multiplayer_GameComplete";
	public static string Multiplayer_Forfeit = "Multiplayer_Forfeit";

    // P31 Events
    public static string Shard_Collect = "Shard_Collect";
    public static string Shard_Unlock = "Shard_Unlock";
    public static string Shard_Upgrade = "Shard_Upgrade";
    public static string ShardType = "ShardType";
    public static string Rarity = "Rarity";
    public static string Name = "Name";
    public static string Amount = "Amount";

    public static string Pack_EarnDripReward= "Pack_EarnDripReward";
    public static string Pack_OpenDripReward = "Pack_OpenDripReward";
    public static string Pack_EarnMultiplayerPack = "Pack_EarnMultiplayerPack";
    public static string Pack_OpenMultiplayerPack = "Pack_OpenMultiplayerPack";
    public static string Pack_OpenMultiplayerPackEarly = "Pack_OpenMultiplayerPackEarly";
    public static string Pack_BuyMarketPack = "Pack_BuyMarketPack";
    public static string Pack_EarnLevelUpPack = "Pack_EarnLevelUpPack";
    public static string Pack_PackType = "PackType";
    public static string Pack_PackName = "PackName";

    public static string Pack_PackVideoUpgrade = "Pack_PackVideoUpgrade";
    public static string Pack_PackVideoUpgradeDecline = "Pack_PackVideoUpgradeDecline";
    public static string Pack_PackVideoUpgradeFail = "Pack_PackVideoUpgradeFail";

    
	//GDPR Forget Profile
	public static string GDPR_ForgetInitiated = "GDPR_ForgetInitiated";
	public static string GDPR_ForgetConfirmFirst = "GDPR_ForgetConfirmFirst";
	public static string GDPR_ForgetConfirmSecond = "GDPR_ForgetConfirmSecond";
	
	public static void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		// The call goes straight to the SDK, and the dictionary is sent as given.
		FlurrySDK.Flurry.LogEvent(eventName, parameters);
	}

	public static void LogEvent(string eventName, bool timed)
	{
		// When timed is true the SDK starts a timed event. Nothing in this class ends it.
		FlurrySDK.Flurry.LogEvent(eventName, timed);
	}
}
