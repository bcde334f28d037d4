/*
 * String constants for analytics event names and their parameter keys, grouped into purchases,
 * objectives and series, and season pass sales. Because the class extends FlurryEvents, that
 * class's constants can also be reached through it.
 */
namespace CYVERA.Analytics
{
    public class EventNames : FlurryEvents
    {
        public const string PURCHASE = "PURCHASE";
        /// <summary>
        /// The parameter keys sit among the event names, and each constant's value is spelled
        /// exactly like its name.
        /// </summary>
        public const string PlayerID = "PlayerID";
        public const string EquipmentType = "EquipmentType";
        public const string IAP_EquipmentPurchase = "IAP_EquipmentPurchase";
        public const string IAP_ConsumablePurchase = "IAP_ConsumablePurchase";

        public const string ObjectiveComplete = "ObjectiveComplete";
        public const string ObjectiveId = "ObjectiveId";
        public const string ObjectiveRollover = "ObjectiveRollover";
        public const string DailyObjectivesComplete = "DailyObjectivesComplete";
        public const string DailyObjectivesIncomplete = "DailyObjectivesIncomplete";
        public const string SeriesCollect = "SeriesCollect";
        public const string SeriesId = "SeriesId";

        public const string Market_BuySeasonPass = "Market_BuySeasonPass";
        public const string SeasonID = "SeasonID";
        public const string PassType = "PassType";
    }
}
