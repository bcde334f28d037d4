/*
 * Runs launch-time save checks before the main scene loads. Start calls StartDeviceCheckSequence,
 * which initialises the error table and then the user save. In the user step, any "User" backup
 * files are merged into running totals. The save is then validated: if invalid, it is reset after
 * an error popup; otherwise the totals are added back. The intro movie then plays and the "Master"
 * scene loads. Each failure shows a modal popup whose OK button reruns the sequence, and
 * StartupChecks offers a stepwise variant of the same flow that also resets achievements data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using CYVERA.Analytics;
using System.IO;

/// <summary>
/// This deals with the beginning of app launching, the main reason being is that for example we had an issue with our 2nd generation iPod touch
/// and it would read in undefined information for the save file, leading it to be invalid, and then causing errors downstream (such as not being
/// able to buy something because they have not enough the set value or having 0 stars in their roster).
/// </summary>
public class DeviceCheck : MonoBehaviour
{
    /// <summary>
    /// Sum of coins, SeltaLor and tickets, plus the union of owned ids, across every backup file
    /// that loaded; rebuilt by each ReadFromBackupData call and consumed by RestoreBackupData.
    /// </summary>
    private UserBackupData backupData;

    /// <summary>
    /// Full paths of backups that loaded; RestoreBackupData deletes exactly these after saving, so
    /// unreadable backups stay on disk.
    /// </summary>
    private List<string> backupFilesRead = new List<string>();

    /// <summary>
    /// Supplies the save path whose directory holds the Backup folder, and loads each backup into
    /// its user slot 0.
    /// </summary>
    [SerializeField]
    private UserDB userDB = null;

    /// <summary>
    /// Must be initialised before PostError is called, which the sequence guarantees by
    /// initialising it first.
    /// </summary>
    [SerializeField]
    private ErrorDb errorDb = null;

    [SerializeField]
    private ObjectPersistence.AchievementsDB achievementsDB = null;

    [SerializeField]
    private ObjectPersistence.LocalizationDB localizationDB = null;

    /// <summary>
    /// Steps of StartupChecks in the order it walks them; Complete ends in DeviceCheckComplete.
    /// </summary>
    private enum eSaveCheck
    {
        User,
        Achievements,
        ArcadeObjectives,
        Complete
    }

    private void Awake()
    {
        // WaitForSeconds in PlayIntroMovie runs on scaled time, so a time scale left at zero would
        // stall the intro and the scene load.
        Time.timeScale = 1;
        AnalyticsManager.Init();
    }
    
    private void Start()
    {
        Debug.Log("DeviceCheck.Start called");

        if (IsSupportedDevice())
        {
            StartDeviceCheckSequence();
        }
        else
        {
            Quit();
        }
    }

    private bool IsSupportedDevice()
    {
        return true;
    }

    public static bool IsLowSpecDevice()
    {
        return false;
    }

    /// <summary>
    /// Reports only that some file starting with "User" exists in the Backup folder beside the save
    /// file; whether it can be read is decided by ReadFromBackupData.
    /// </summary>
    private bool HasBackupDataToRecover()
    {
        bool valid = false;
        string backupDirectory = Path.GetDirectoryName(userDB.UserDataFileName) + "/Backup";
        if (Directory.Exists(backupDirectory))
        {
            string[] files = Directory.GetFiles(backupDirectory, "User*");
            if (files.Length > 0)
            {
                valid = true;
            }
        }

        return valid;
    }

    /// <summary>
    /// Each backup is loaded through userDB, trying Old encryption and then Fixed, and every file
    /// that loads adds slot 0's currencies and contributes its owned ids without duplicates. For
    /// example, backups holding 100 and 50 coins give Currency 150. Returns true if at least one
    /// file loaded; any exception is logged and returns false.
    /// </summary>
    private bool ReadFromBackupData()
    {
        Debug.Log("ReadFromBackupData called");
        bool valid = false;
        try
        {
            string backupDirectory = Path.GetDirectoryName(userDB.UserDataFileName) + "/Backup";

            if (Directory.Exists(backupDirectory))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(backupDirectory);
                FileInfo[] files = dirInfo.GetFiles("User*");

                // A fresh accumulator per call keeps a retried sequence from counting the same
                // files twice.
                backupData = new UserBackupData();
                backupFilesRead.Clear();

                Debug.Log("files.Length : " + files.Length);
                foreach (FileInfo file in files)
                {
                    Debug.Log("file.Name : " + file.Name);

                    // Fixed mode is only a fallback for files that Old mode cannot read.
                    bool validFile = userDB.LoadFromBackupFile(file.FullName, ObjectPersistence.Encryption.eEncryptionMode.Old);
                    if (!validFile)
                    {
                        Debug.Log("ReadFromBackupData, validFile is FALSE, attempting with Encryption.eEncryptionMode.Fixed");
                        validFile = userDB.LoadFromBackupFile(file.FullName, ObjectPersistence.Encryption.eEncryptionMode.Fixed);
                    }

                    if (validFile)
                    {
                        Debug.Log("ReadFromBackupData, validFile is TRUE");

                        // Slot 0 is read right after each load, so the values come from the file
                        // just loaded.
                        ObjectPersistence.User user = userDB.GetUser(0);

                        // Currencies are summed across files, while the id lists below are merged
                        // as sets.
                        backupData.Currency += user.Coins;

                        backupData.SeltaLor += user.SeltaLor;

                        backupData.Tickets += user.Tickets;

                        foreach (int iPlayer in user.PlayersOwned)
                        {
                            if (!backupData.PlayersOwned.Contains(iPlayer))
                            {
                                backupData.PlayersOwned.Add(iPlayer);
                            }
                        }

                        foreach (int iBat in user.BatsOwned)
                        {
                            if (!backupData.BatsOwned.Contains(iBat))
                            {
                                backupData.BatsOwned.Add(iBat);
                            }
                        }

                        foreach (int iCleatID in user.CleatsOwned)
                        {
                            if (!backupData.CleatsOwned.Contains(iCleatID))
                            {
                                backupData.CleatsOwned.Add(iCleatID);
                            }
                        }

                        foreach (int iGloves in user.GlovesOwned)
                        {
                            if (!backupData.GlovesOwned.Contains(iGloves))
                            {
                                backupData.GlovesOwned.Add(iGloves);
                            }
                        }

                        foreach (int iStadium in user.StadiumsOwned)
                        {
                            if (!backupData.StadiumsOwned.Contains(iStadium))
                            {
                                backupData.StadiumsOwned.Add(iStadium);
                            }
                        }

                        // Recorded only on success, so only files whose contents were counted get
                        // deleted later.
                        backupFilesRead.Add(file.FullName);
                        valid = true;
                    }
                    else
                    {
                        Debug.Log("ReadFromBackupData, validFile is FALSE");
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // Returning false makes InitUser skip the merge, even though some totals may already
            // have been gathered.
            Debug.LogError("Exception caught: " + e.ToString() + ", stack trace: " + e.StackTrace);
            valid = false;
        }

        return valid;
    }

    /// <summary>
    /// Adds the backup totals onto slot 0 of the current save and merges owned ids, then saves
    /// before deleting the consumed backups. For example, 20 saved coins plus 150 from backups
    /// gives 170. If SaveList throws, the backup files stay in place for a later launch.
    /// </summary>
    private void RestoreBackupData()
    {
        ObjectPersistence.User user = userDB.GetUser(0);
        user.Coins += backupData.Currency;
        user.SeltaLor += backupData.SeltaLor;
        user.Tickets += backupData.Tickets;

        foreach (int iPlayer in backupData.PlayersOwned)
        {
            if (!user.PlayersOwned.Contains(iPlayer))
            {
                user.PlayersOwned.Add(iPlayer);
            }
        }

        foreach (int iBat in backupData.BatsOwned)
        {
            if (!user.BatsOwned.Contains(iBat))
            {
                user.BatsOwned.Add(iBat);
            }
        }

        foreach (int iCleatID in backupData.CleatsOwned)
        {
            if (!user.CleatsOwned.Contains(iCleatID))
            {
                user.CleatsOwned.Add(iCleatID);
            }
        }

        foreach (int iGloves in backupData.GlovesOwned)
        {
            if (!user.GlovesOwned.Contains(iGloves))
            {
                user.GlovesOwned.Add(iGloves);
            }
        }

        foreach (int iStadium in backupData.StadiumsOwned)
        {
            if (!user.StadiumsOwned.Contains(iStadium))
            {
                user.StadiumsOwned.Add(iStadium);
            }
        }

        userDB.SaveList();   

        foreach (string backupFile in backupFilesRead)
        {
            File.Delete(backupFile);
        }
        backupFilesRead.Clear();
    }

    /// <summary>
    /// Closes the popup on any result before running the optional callback; every failure path
    /// chains back into the sequence this way.
    /// </summary>
    private void ShowStartupError(string errorMessage, System.Action callback)
    {
        ModalPopup errorPopup = PopupFactory.CreateModalErrorPopup(errorMessage,
                                                     new Vector2(200, 200),
                                                     PopupButtons.OK);
        errorPopup.GetResult((result) =>
        { 
            errorPopup.Close();
            if (callback != null) 
            {
                callback();
            }
        });
    }
    
    /// <summary>
    /// Entry point and retry target for the error popups; each retry starts again from the error
    /// database.
    /// </summary>
    private void StartDeviceCheckSequence()
    {
        InitErrorDatabase();
    }

    private void InitErrorDatabase()
    {
        bool continueDevice = false;

        try
        {
            // Parses the error XML asset; a parse failure lands in the catch below.
            errorDb.Init();
            continueDevice = true;
        }
        catch (System.Exception)
        {
            ShowStartupError(@"There was an error loading the application. If the problem persists, please reinstall and try again.", StartDeviceCheckSequence);
        }

        // Calling InitUser outside the try keeps its failures from being reported as error-table
        // failures.
        if (continueDevice)
        {
            InitUser();
        }
    }

    private void InitUser()
    {
        try
        {
            // Backups are read before the validity check but only merged when the save is valid.
            bool backupRestored = false;
            if (HasBackupDataToRecover())
            {
                backupRestored = ReadFromBackupData();
            }

            if (!userDB.IsValid())
            {
                // Error 40000's text comes from the table loaded earlier. After OK, the save is
                // reset and the sequence restarts; the backups are still on disk, so they are read
                // again against the fresh save.
                ShowStartupError((errorDb.PostError(40000)), () =>
                {
                    userDB.FactoryReset(true);
                    StartDeviceCheckSequence();
                });
            }
            else if (backupRestored)
            {
                RestoreBackupData();
                // The localized restore notice reuses the error popup, and OK continues to
                // achievements.
                ShowStartupError(Localization.instance.Get("$RestoreBackupData"), InitAchivements);
            }
            else
            {
                InitAchivements();
            }
        }
        catch (System.Exception)
        {
            // Catches failures from backup handling, restore or localization alike and retries
            // from the start.
            ShowStartupError(@"There was an error loading the application. If the problem persists, please reinstall and try again.", StartDeviceCheckSequence);
        }
    }

    /// <summary>
    /// Proceeds directly to DeviceCheckComplete.
    /// </summary>
    private void InitAchivements()
    {
        bool continuePlay = true;
        if (continuePlay)
        {
            DeviceCheckComplete();
        }
    }

    /// <summary>
    /// Advances through eSaveCheck by calling itself with the next step, pausing at popups until
    /// OK. Unlike InitUser, an invalid save moves on to Achievements after its reset instead of
    /// restarting. An invalid achievements store is reset without a prompt, and ArcadeObjectives
    /// passes straight to Complete.
    /// </summary>
    private void StartupChecks(eSaveCheck currentCheck)
    {
        try
        {
            if (currentCheck == eSaveCheck.User)
            {
                //  Restore any backups
                bool backupRestored = false;
                if (HasBackupDataToRecover())
                {
                    backupRestored = ReadFromBackupData();
                }

                if (!userDB.IsValid())
                {
                    //  Reset save file.
                    ModalPopup popup = PopupFactory.CreateModalErrorPopup((errorDb.PostError(40000)),
                                                                            new Vector2(200, 200),
                                                                            PopupButtons.OK);
                    popup.GetResult((result) =>
                    {
                        popup.Close();
                        userDB.FactoryReset(true);
                        // The user step is not rerun after the reset, so backups read above are
                        // not merged this time.
                        StartupChecks(eSaveCheck.Achievements);
                    });
                }
                else if (backupRestored)
                {
                    RestoreBackupData();
                    ModalPopup popup = PopupFactory.CreateModalPopup(Localization.instance.Get("$RestoreBackupData"), PopupButtons.OK);
                    popup.GetResult((result) =>
                    {
                        popup.Close();
                        StartupChecks(eSaveCheck.Achievements);
                    });
                }
                else
                {
                    StartupChecks(eSaveCheck.Achievements);
                }
            }
            else if (currentCheck == eSaveCheck.Achievements)
            {
                if (!achievementsDB.IsValid())
                {
                    achievementsDB.FactoryReset(true);
                }

                StartupChecks(eSaveCheck.ArcadeObjectives);
            }
            else if (currentCheck == eSaveCheck.ArcadeObjectives)
            {
                StartupChecks(eSaveCheck.Complete);
            }
            else
            {
                DeviceCheckComplete();
            }
        }
        catch (System.Exception)
        {
            ModalPopup popup = PopupFactory.CreateModalErrorPopup("There was an error loading the app. If the problem persists, please delete and reinstall from the app store.",
                                                                            new Vector2(200, 200),
                                                                            PopupButtons.OK);
            popup.GetResult((result) =>
            {
                popup.Close();
                // The retry uses the captured step, so only the failed stage and those after it
                // run again.
                StartupChecks(currentCheck);
            });
        }
    }

    /// <summary>
    /// Simply signalling that the device checks have passed, and ready to continue loading the app.
    /// </summary>
    private void DeviceCheckComplete()
    {
        StartCoroutine(PlayIntroMovie());
    }
    
    /// <summary>
    /// Plays the intro video full screen, cancellable by input, then loads "Master" by name; that
    /// scene must be in the build settings for LoadScene to succeed.
    /// </summary>
    private IEnumerator PlayIntroMovie()
    {
        yield return new WaitForSeconds(.05f);
        Handheld.PlayFullScreenMovie("IntroVideo.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
        yield return new WaitForSeconds(1);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Master");
        yield break;
    }

    private void Quit()
    {
        string message = Localization.instance.Get("$DeviceCheck_Compatibility_Message");
        // The contact email is substituted only when the localized text has a {0} placeholder;
        // other texts are shown unchanged.
        if (message.Contains("{0}"))
        {
            message = string.Format(Localization.instance.Get("$DeviceCheck_Compatibility_Message"), Localization.instance.Get("$DeviceCheck_Contact_Email"));
        }
        ModalPopup popup = PopupFactory.CreateModalPopup(message, string.Empty,
                                                         new Vector2(350, 150), PopupButtons.YesNo);
        // The Yes/No buttons are relabelled OK and Cancel, and their click sounds are disabled.
        popup.yesButton.GetComponentInChildren<UILabel>().text = "OK";
        popup.yesButton.GetComponent<UIAudioSFX>().enabled = false;
        popup.noButton.GetComponentInChildren<UILabel>().text = "Cancel";
        popup.noButton.GetComponent<UIAudioSFX>().enabled = false;
        popup.GetResult(HandleResult);
    }
    
    /// <summary>
    /// Only Yes, shown as OK, opens the email app; the app quits on any result.
    /// </summary>
    private void HandleResult(PopupResult result)
    {
        switch(result)
        {
            case PopupResult.Yes:
                LaunchEmailApplication();
                break;
        }
        Application.Quit();
    }
    
    private void LaunchEmailApplication()
    {
        string emailAddress = "mailto:" + Localization.instance.Get("$DeviceCheck_Contact_Email") + "?subject=";
        string thisSubject = Localization.instance.Get("$DeviceCheck_Email_Subject");
        // EscapeURL encodes spaces as "+", which mail clients may show literally, so they become
        // "%20": "Device Help" becomes "Device+Help" and then "Device%20Help". A literal plus is
        // already "%2B" and is unaffected.
        string escapedSubject = WWW.EscapeURL(thisSubject).Replace("+", "%20");
        Application.OpenURL(emailAddress + escapedSubject);
    }
}
