using UnityEngine;

public static class CachingUtility
{
    /// <summary>
    /// Clears the UnityEngine.Cache so that the next time we load an asset it is re-downloaded from the server.
    /// </summary>
    public static void ClearCache()
    {
        //Reset unity cache
        Caching.ClearCache();
    }

    
    /// <summary>
    /// Compare last cach version to curre app version. If they don't match return true;
    /// </summary>
    /// <returns></returns>
    public static bool ShouldCleanCache()
    {
        string lastCacheVersion = PlayerPrefs.GetString("LastCacheVersion", "0");

        if (lastCacheVersion == "0")
        {

            lastCacheVersion = Application.version;
            // A missing key reads as "0", so the first run only records the current version and
            // never asks for a clean.
            PlayerPrefs.SetString("LastCacheVersion", Application.version);
            return false;
        }
        else if (lastCacheVersion != Application.version)
        {

            // The new version is stored before returning, so a clean is reported once per version
            // change and later calls return false.
            PlayerPrefs.SetString("LastCacheVersion", Application.version);
            return true;
        }

        return false;
    }
}
