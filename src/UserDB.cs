/*
 * Unity component that owns the user save file under the persistent data path, plus a UserStore
 * holding its users. Awake fixes the path, so Init, the load methods and SaveList depend on
 * running after it. Init either loads the existing file, or seeds the store from the bundled
 * userXml asset, writes it and reloads it to confirm. Loads try the current encryption mode first
 * and then Fixed. GetUser reads through the store and caches user 0 between loads.
 */
using System;
using System.IO;
using UnityEngine;
using ObjectPersistence;

public class UserDB : MonoBehaviour
{
    /// <summary>
    /// Bundled default user XML, used as the seed when no save exists or an overwrite is requested.
    /// </summary>
    public TextAsset userXml;

    [SerializeField]    
    private bool m_skipOnboarding = false;

    private string userXmlFile;     //file name for save file

    private UserStore userStoreObject = new UserStore();

    /// <summary>
    /// Guards LoadLists so the asset seed is parsed at most once per component.
    /// </summary>
    private bool listsLoaded;

    /// <summary>
    /// Cache for GetUser(0); every file load clears it, so it never points at a user from replaced
    /// data.
    /// </summary>
    private User _user_0;

    public bool SkipOnboarding 
    {
        get { return m_skipOnboarding; }
        set { m_skipOnboarding = value; }
    }

    public string UserDataFileName
    {
        get
        {
            string name = string.Empty;

            name = userXmlFile;

            return name;
        }
    }

    //============================================================================
    void Awake()
    {
        // Init and the file methods use this path; until Awake runs it is null.
        userXmlFile = Application.persistentDataPath + "/User.xml";
    }

    //============================================================================
    public bool Init( bool overwrite )
    {
        bool success = true;
        if( !File.Exists(userXmlFile) )
            Debug.Log("userXmlFile does NOT exist at: " + userXmlFile);
        else
            Debug.Log("userXmlFile exists at: " + userXmlFile);
        // read the player save file  -----------
        if (overwrite == false && File.Exists(userXmlFile) )
        {
            success = LoadFromFile( true );
        }
        else
        {
            // Seeds from the asset, writes it, and reads it back. If the lists were already seeded
            // earlier, LoadLists does nothing and SaveList writes whatever the store holds now.
            LoadLists();
            SaveList();      // save to file
            success = LoadFromFile( true );          // just confirm the save worked.
        }

        // Runs only while onboarding or the inventory tutorial is incomplete, so once these states
        // are saved as Complete, later Init calls skip it. It grants the default player shard,
        // sets 50000 SeltaLor and 500000 Coins, selects the default stadium, posts a welcome
        // message and saves.
        if (m_skipOnboarding == true)
            if (DatabaseManager.ActiveUser.OnboardingState != OnboardingManager.eStage.Complete || DatabaseManager.ActiveUser.InventoryTutorialState != Inventory.TutorialState.Complete)
            {
                DatabaseManager.ActiveUser.OnboardingState = OnboardingManager.eStage.Complete;
                DatabaseManager.ActiveUser.InventoryTutorialState = Inventory.TutorialState.Complete;
                DatabaseManager.ActiveUser.CrossboardState = Inventory.CrossboardState.Complete;
                DatabaseManager.ActiveUser.FirstBootComplete();
                ObjectPersistence.ShardManager.Instance.PurchaseItem(ObjectPersistence.ShardData.ShardType.Player, ObjectPersistence.ShardData.RarityType.Common, ObjectPersistence.User.DEFAULT_PLAYER);
                DatabaseManager.ActiveUser.PlayerUsed = ObjectPersistence.User.DEFAULT_PLAYER;
                DatabaseManager.ActiveUser.SeltaLor = 50000;
                DatabaseManager.ActiveUser.Coins = 500000;
                DatabaseManager.ActiveUser.StadiumUsed = ObjectPersistence.User.DEFAULT_STADIUM;
                ObjectPersistence.InboxManager.Instance.AddBasicMessage("WELCOME TO HRD!", "This is a beta version, so we've started you with a basic player and some currency.");
                SaveList();
            }
        return success;
    }

    public void FactoryReset(bool backup)
    {
        // On backup the file is moved to the backup name, so the Delete that follows finds
        // nothing; File.Delete on a missing path does not throw.
        if ((backup == true) && (File.Exists(userXmlFile) == true))
        {
            File.Move(userXmlFile, DatabaseManager.FormatFileForBackup(userXmlFile));
           
        }

        File.Delete(userXmlFile);

        
    }

    //============================================================================
    public bool IsValid()
    {
        // Has side effects: Init(false) loads the file, or creates and writes one when it is
        // missing.
        bool success = Init(false);
        return success;
    }

    //============================================================================
    public void LoadLists()
    {
        // only load lists if they have not been loaded.
        if (!listsLoaded)
        {
            listsLoaded = true;
            userStoreObject.LoadFromTextAsset(userXml);
        }
    }

    //============================================================================
    public bool LoadFromFile(bool binary)
    {
        bool success = true;
        // The user-0 cache is cleared before either attempt, so it stays cleared even when both
        // attempts fail.
        _user_0 = null;

        // The first attempt uses whichever encryption mode is currently set; only a failure
        // triggers the retry in Fixed mode.
        success = userStoreObject.LoadFromFile(userXmlFile);

        if (!success)
        {
            Debug.Log("File load attempt failed");

            if (userStoreObject.LoadFromFile(userXmlFile, Encryption.eEncryptionMode.Fixed))
            {
                Debug.Log("userStoreObject.LoadFromFile(userXmlFile, Encryption.eEncryptionMode.Fixed) returned TRUE");
                success = true;
            }
            else
            {
                Debug.Log("userStoreObject.LoadFromFile(userXmlFile, Encryption.eEncryptionMode.Fixed) returned FALSE");
                success = false;
            }
        }

        return success;
    }

    //============================================================================
    public void SaveList()
    {
        // Errors are logged rather than thrown, so callers such as Init cannot tell that a save
        // failed.
        try
        {
            userStoreObject.SaveToFile(userXmlFile);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message + "\n" + e.StackTrace);
        }

    }

    public bool LoadFromBackupFile(string fileName, Encryption.eEncryptionMode mode)
    {
        // Clears the cache, then loads the named file in the given mode; on success it replaces
        // the store's users.
        _user_0 = null;
        return userStoreObject.LoadFromFile(fileName, mode);
    }

    public ObjectPersistence.User GetUser(int id)
    {
        //if ID is 0 and user 0 exists return User 0
        if (id == 0)
        {
            // A null lookup leaves the cache null, so the next call with id 0 queries the store
            // again.
            if (_user_0 == null)
            {
                _user_0 = userStoreObject.GetUserById(id);
            }

            return _user_0;
        }
        else
        {
            return userStoreObject.GetUserById(id);
        }
    }

}
