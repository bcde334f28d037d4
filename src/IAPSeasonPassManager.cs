/*
 * Restores a bought season pass, but only when the given season id is the active season, and it
 * unlocks a tier only if the user's progress shows it is not yet bought.
 */
using ObjectPersistence;

public static class IAPSeasonPassManager
{
    public static SeasonPassItem GetPassItemByIdAndType(int seasonId, SeasonPassItem.SeasonIAPType type)
    {
        return DatabaseManager.IAPManager.SeasonPassIAPs.GetPassItemByTypeAndId(seasonId, type);
    }

    public static void TryRestoreSeasonPass(int seasonId, string passType)
    {
        Season season = SeasonPassManager.GetActiveSeason();
        if (season == null || season.id != seasonId)
            return;

        SeasonProgress progress = DatabaseManager.ActiveUser.GetProgressForSeason(season);
        // Only the exact name of the Pass type unlocks premium; any other pass type string is
        // treated as premium plus.
        if (passType == SeasonPassItem.SeasonIAPType.Pass.ToString())
        {
            if (!progress.premiumPurchased)
                DatabaseManager.ActiveUser.UnlockSeasonPremium();
        }
        else if (!progress.premiumPlusPurchased)
        {
            DatabaseManager.ActiveUser.UnlockSeasonPremiumPlus();
        }
    }
}
