/// <summary>
/// Holds the current game mode, play mode and a per-game ID in static fields shared by all callers,
/// and shows one-time tutorial popups. SetGameMode starts a new game by drawing a fresh ID; Reset
/// returns both modes to their defaults but keeps the last ID. Each tutorial method checks a
/// per-user flag, shows a localized modal popup, then clears the flag and saves the user list so
/// the popup appears only once.
/// </summary>
public static class GameMode
{
    static eGameMode m_gameMode;
    static ePlayMode m_playMode;
    static System.Guid m_gameID;

    public static eGameMode ParseGameMode(string modeString)
    {
        try {
            // Enum.Parse is case-sensitive and throws on null, empty or unknown names, all of
            // which land in the catch; a numeric string such as "3" is accepted as that enum
            // value.
            return (eGameMode) System.Enum.Parse(typeof(eGameMode), modeString);
        } catch(System.Exception) {
            return eGameMode.Unknown;
        }
    }

    public static void Reset()
    {
        // The game ID is left unchanged here; only SetGameMode replaces it.
        m_gameMode = eGameMode.Unknown;
        m_playMode = ePlayMode.SinglePlayer;
    }

    public static void SetGameMode(eGameMode gameMode)
    {
        m_gameMode = gameMode;
        // A new ID is drawn on every call, even when the same mode is set twice in a row.
        m_gameID = System.Guid.NewGuid();
    }
    
    public static eGameMode GetGameMode()
    {
        return m_gameMode;
    }
    
    public static System.Guid GetGameID()
    {
        return m_gameID;
    }
    
    public static void SetPlayMode(ePlayMode playMode)
    {
        m_playMode = playMode;
    }
    
    public static ePlayMode GetPlayMode()
    {
        return m_playMode;
    }
    
    public static void NotAvailablePopup(ScreenBase i)
    {
        ModalPopup popup = PopupFactory.CreateModalPopup("Not available for testing!", "Not available", new UnityEngine.Vector2(200f, 200f), PopupButtons.Cancel);
        popup.GetResult(delegate(PopupResult result)
        {
            popup.Close();
        });
    }
    public static void ArcadeModeInfo()
    {
        // The flag is read by indexing ShowTutorial with the tutorial type cast to int.
        if (DatabaseManager.ActiveUser.ShowTutorial[(int)ObjectPersistence.UserStore.eTutorialType.ArcadeInfo])
        {
            string text = Localization.instance.Get("$FirstTime_Arcade");
            ModalPopup popup = PopupFactory.CreateModalPopup(text, "ARCADE MODE", new UnityEngine.Vector2(400f, 400f), PopupButtons.OK);
            popup.GetResult(delegate(PopupResult result)
            {
                popup.Close();
            });
            // The flag is cleared and saved as soon as the popup is created, not when it is
            // dismissed, so closing the app with the popup open still counts as seen.
            DatabaseManager.ActiveUser.ShowTutorial[(int)ObjectPersistence.UserStore.eTutorialType.ArcadeInfo] = false;
            DatabaseManager.UserDb.SaveList();
        }
    }
    
    public static void DerbyModeInfo()
    {
        if (DatabaseManager.ActiveUser.ShowTutorial[(int)ObjectPersistence.UserStore.eTutorialType.DerbyInfo])
        {
            string text = Localization.instance.Get("$FirstTime_Derby");
            ModalPopup popup = PopupFactory.CreateModalPopup(text, "DERBY", new UnityEngine.Vector2(400f, 400f), PopupButtons.OK);
            popup.GetResult(delegate(PopupResult result)
            {
                popup.Close();
            });
            DatabaseManager.ActiveUser.ShowTutorial[(int)ObjectPersistence.UserStore.eTutorialType.DerbyInfo] = false;
            DatabaseManager.UserDb.SaveList();
        }
    }
    public static void MultiplayerMainMenuInfo(System.Action callback)
    {
        if (DatabaseManager.ActiveUser.ShowTutorial[(int)ObjectPersistence.UserStore.eTutorialType.MultiplayerMainMenuInfo])
        {
            string text = Localization.instance.Get("$FirstTime_Multiplayer_MainMenu");
            ModalPopup popup = PopupFactory.CreateModalPopup(text, "MULTIPLAYER", new UnityEngine.Vector2(400f, 400f), PopupButtons.OK);
            popup.GetResult(delegate(PopupResult result)
            {
                // When the popup is shown, the callback runs only once the player answers it, and
                // before the popup closes.
                if (callback != null)
                {
                    callback();
                }
                popup.Close();
            });
            DatabaseManager.ActiveUser.ShowTutorial[(int)ObjectPersistence.UserStore.eTutorialType.MultiplayerMainMenuInfo] = false;
            DatabaseManager.UserDb.SaveList();
        }
        else if (callback != null)
        {
            // When the tutorial was already seen, the callback runs at once, so the caller gets it
            // on both paths.
            callback();
        }
    }

    public static void MultiplayerFirstDerbyRoundInfo()
    {
        // Only the flag is cleared here; no popup is shown.
        if (DatabaseManager.ActiveUser.ShowTutorial[(int)ObjectPersistence.UserStore.eTutorialType.MultiplayerFirstDerbyRound])
        {
            DatabaseManager.ActiveUser.ShowTutorial[(int)ObjectPersistence.UserStore.eTutorialType.MultiplayerFirstDerbyRound] = false;
            DatabaseManager.UserDb.SaveList();
        }
    }
    
    public static void MultiplayerInfo()
    {
        if (DatabaseManager.ActiveUser.ShowTutorial[(int)ObjectPersistence.UserStore.eTutorialType.MultiplayerInfo])
        {
            string text = Localization.instance.Get("$FirstTime_Multiplayer");
            ModalPopup popup = PopupFactory.CreateModalPopup(text, "MULTIPLAYER", new UnityEngine.Vector2(400f, 400f), PopupButtons.OK);
            popup.GetResult(delegate(PopupResult result)
            {
                popup.Close();
            });
            DatabaseManager.ActiveUser.ShowTutorial[(int)ObjectPersistence.UserStore.eTutorialType.MultiplayerInfo] = false;
            DatabaseManager.UserDb.SaveList();
        }
    }
    
    
}
