/*
 * Looks up IAP bundles in the tunable data and their store entries, checks whether a bundle can be
 * offered, grants a bundle's contents to the active user, and reports how much of a bundle the
 * user already owns. The two ownership checks share OwnedItems, which gives one true or false for
 * each stadium, player, bat, glove and cleat id the bundle lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObjectPersistence;

public static class IAPBundleManager
{
    public static TunableIAPBundle GetBundleDataById(int bundleId)
    {
        List<TunableIAPBundle> bundles = DatabaseManager.TunableDB.TunableData.IAPBundles;
        // A missing list gives null, as does an id with no match.
        return bundles == null ? null : bundles.Find(bundle => bundle.Id == bundleId);
    }

    public static BundleItem GetBundleIAPById(int bundleId)
    {
        return DatabaseManager.IAPManager.BundleIAPs.BundleItems.Find(item => item.BundleID == bundleId);
    }

    public static bool BundleIsValid(int bundleId)
    {
        TunableIAPBundle bundle = GetBundleDataById(bundleId);
        // A bundle is valid only with a tunable entry, its Active flag set, and a store IAP item
        // for the same id.
        return bundle != null && bundle.Active && GetBundleIAPById(bundleId) != null;
    }

    public static TunableUnlockableBundle GetUnlockableBundleByType(string type)
    {
        List<TunableUnlockableBundle> bundles = DatabaseManager.TunableDB.TunableData.UnlockableBundles;
        return bundles == null ? null : bundles.Find(bundle => bundle.type == type);
    }

    public static void RestoreIAPPurchaseItems(int bundleId)
    {
        TunableIAPBundle bundle = GetBundleDataById(bundleId);
        if (bundle != null)
        {
            DatabaseManager.ActiveUser.RedeemIAPBundle(bundle);
        }
    }

    public static bool UserOwnsAllBundleItems(int bundleId)
    {
        List<bool> owned = OwnedItems(bundleId);
        // The count check matters because All is true on an empty list; an unknown bundle id gives
        // an empty list and so gives false here.
        return owned.Count > 0 && owned.All(o => o);
    }

    public static bool UserOwnsAnyBundleItems(int bundleId)
    {
        // An empty list, as for an unknown bundle id, gives false.
        return OwnedItems(bundleId).Any(o => o);
    }

    private static List<bool> OwnedItems(int bundleId)
    {
        List<bool> owned = new List<bool>();
        TunableIAPBundle bundle = GetBundleDataById(bundleId);
        if (bundle == null)
            return owned;

        User user = DatabaseManager.ActiveUser;
        AddOwned(owned, bundle.Stadiums, user.OwnsStadium);
        AddOwned(owned, bundle.Players, user.OwnsPlayer);
        AddOwned(owned, bundle.Bats, user.BatsOwned.Contains);
        AddOwned(owned, bundle.Gloves, user.GlovesOwned.Contains);
        AddOwned(owned, bundle.Cleats, user.CleatsOwned.Contains);
        return owned;
    }

    private static void AddOwned(List<bool> owned, List<int> ids, Func<int, bool> owns)
    {
        // A null category adds nothing, so it counts neither as owned nor as missing.
        if (ids != null)
            owned.AddRange(ids.Select(owns));
    }
}
