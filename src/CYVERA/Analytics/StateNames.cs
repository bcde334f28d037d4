/*
 * Fixed screen state names for analytics, each value spelled like its constant. When passed to
 * FlurryService.TrackState, a value such as Stats is logged as VIEW_Stats.
 */
namespace CYVERA.Analytics
{
    public static class StateNames
    {
        public const string AccountLogin = "AccountLogin";
        public const string Achievements = "Achievements";
        public const string EquipActive = "EquipActive";
        public const string EquipBat = "EquipBat";
        public const string EquipCleat = "EquipCleat";
        public const string EquipGlove = "EquipGlove";
        public const string EquipHub = "EquipHub";
        public const string EquipPassive = "EquipPassive";
        public const string GameScene = "GameScene";
        public const string GameSceneOnboarding = "GameSceneOnboarding";
        public const string Inbox = "Inbox";
        public const string ResultsScreen = "ResultsScreen";
        public const string Stats = "Stats";
        public const string TournamentTier = "TournamentTier";
    }
}
