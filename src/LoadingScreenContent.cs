/*
 * Fills and animates the loading screen. PopulateContent picks a random batter image, with its
 * position and stretch, from three parallel arrays. It uses the stored override screen to choose
 * between a fixed results message and rotating hints, then starts the loading wheel. OnLocalize
 * reads hints from numbered localization keys, and Update swaps in a random one every TipTime
 * seconds. StartLoadingProgress runs a coroutine that shows the current stadium bundle download in
 * a progress popup, and enabling or disabling the screen toggles achievement notifications and
 * unloads the batter texture.
 */
using AssetBundles;
using static DatabaseManager;
using CYVERA.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingScreenContent : MonoBehaviour
{
  /// <summary>
  /// Hint keys are this format with a zero-based index, e.g. "$LoadingScreen_0".
  /// </summary>
  private readonly string KEY_FORMAT = "$LoadingScreen_{0}";
  private bool m_rotateHints = true;
  public UILabel m_hintTitle;
  public UILabel m_hintLabel;
  public LoadingWheel m_loadingWheel;
  public string[] m_textureNames;
  public bool[] m_squareTexture;
  public float[] m_textureXPos;
  public UITexture m_batter;
  public UIStretch m_batterStretch;
  [SerializeField]
  private UITexture m_logo;
  [SerializeField]
  private DownloadPopup downloadProgress;
  private WWW currentDownload;
  private float m_time;
  private List<string> m_hintStrings;

  private void Start()
  {
    if (!(this.downloadProgress != null))
      return;
    NGUITools.SetActive(this.downloadProgress.gameObject, false);
  }

  private void Update()
  {
    // Rotation stops when hints are disabled for a results screen or no hints were loaded;
    // otherwise it waits TipTime seconds after the last change.
    if (!this.m_rotateHints || (double) Time.time - (double) this.m_time <= (double) TunableDB.TunableData.TipTime || (this.m_hintStrings == null || this.m_hintStrings.Count <= 0))
      return;
    this.m_hintLabel.text = this.m_hintStrings[UnityEngine.Random.Range(0, this.m_hintStrings.Count)];
    this.m_time = Time.time;
  }

  private void OnEnable()
  {
    AchievementsManager.Instance.AllowNotifications = false;
  }

  private void OnDisable()
  {
    AchievementsManager.Instance.AllowNotifications = true;
    // The batter texture came from Resources.Load in PopulateContent, so it is unloaded here and
    // the reference cleared.
    if (!(this.m_batter.mainTexture != null))
      return;
    Resources.UnloadAsset(this.m_batter.mainTexture);
    this.m_batter.mainTexture = null;
  }

  private void OnLocalize()
  {
    if (this.m_hintStrings == null)
      this.m_hintStrings = new List<string>();
    this.m_hintStrings.Clear();
    int hintNumber = 0;
    while (true)
    {
      string key = string.Format(this.KEY_FORMAT, hintNumber++);
      string hint = Localization.Localize(key);
      // Localization returning the key unchanged marks the first missing index and ends the list,
      // so hints must be numbered without gaps.
      if (!(hint == key))
        this.m_hintStrings.Add(hint);
      else
        break;
    }
  }

  public void HideLoadingProgress()
  {
    if (!(this.downloadProgress != null))
      return;
    NGUITools.SetActive(this.downloadProgress.gameObject, false);
    this.downloadProgress.HideSlowWarning();
  }

  public void StartLoadingProgress(int stadiumId)
  {
    this.StartCoroutine(this.ShowLoadingProgress(stadiumId));
  }

  private IEnumerator ShowLoadingProgress(int stadiumID)
  {
    if (this.downloadProgress != null)
    {
      // Stadium 7 gives the bundle name "stadium_0007".
      string stadiumBundleName = string.Format("stadium_{0}", stadiumID.ToString("0000"));
      Dictionary<string, WWW> currentDownloads = AssetBundleManager.CurrentDownloads;
      if (currentDownloads != null)
      {
        // Waits frame by frame until at least one download is registered before looking up the
        // stadium bundle.
        while (currentDownloads.Count == 0)
          yield return null;
        WWW stadiumBundle = AssetBundleManager.GetDownloadByAssetName(stadiumBundleName);
        if (stadiumBundle != null)
        {
          DateTime startTime = DateTime.Now;
          // Each frame the popup is made visible and given the bundle's progress, and after 15
          // seconds the slow warning is shown too; a negative progress also ends the loop.
          while (!stadiumBundle.isDone && stadiumBundle.progress >= 0.0)
          {
            TimeSpan timeSpan = DateTime.Now.Subtract(startTime);
            if (timeSpan.TotalSeconds > 15.0)
              this.downloadProgress.ShowSlowWarning(string.Empty);
            NGUITools.SetActive(this.downloadProgress.gameObject, true);
            this.downloadProgress.Progress = stadiumBundle.progress;
            yield return null;
          }
        }
      }
    }
    yield return null;
  }

  public void PopulateContent()
  {
    CurrencyBar.Hide();
    if (this.m_hintStrings == null)
    {
      this.m_hintStrings = new List<string>();
      this.OnLocalize();
    }
    ScreenManager.Background.SetBackground(Background.eBackgroundType.Loading);
    // The same index selects the name, square flag and x position, so all three arrays must have
    // matching lengths.
    int index = UnityEngine.Random.Range(0, this.m_textureNames.Length);
    this.m_batter.mainTexture = (Texture) Resources.Load(this.m_textureNames[index], typeof (Texture2D));
    Vector3 localPosition = this.m_batter.gameObject.transform.localPosition;
    localPosition.x = this.m_textureXPos[index];
    this.m_batter.gameObject.transform.localPosition = localPosition;
    this.m_batter.MakePixelPerfect();
    if (this.m_squareTexture[index])
      this.m_batterStretch.relativeSize = new Vector2(1.5f, 1.5f);
    else
      this.m_batterStretch.relativeSize = new Vector2(0.75f, 1.5f);
    this.transform.parent.GetComponent<UIPanel>().Refresh();
    string overrideScreen = PlayerPrefs.GetString("OverrideDefaultScreen", string.Empty);
    if (overrideScreen == "DerbyResults" || overrideScreen == "ArcadeResults" || overrideScreen == "ResultScreen")
    {
      this.m_rotateHints = false;
      this.m_hintTitle.text = "GAME COMPLETE";
      this.m_hintLabel.text = Localization.Localize("$LoadingScreen_Results");
    }
    else
    {
      this.m_rotateHints = true;
      int hintIndex = UnityEngine.Random.Range(0, this.m_hintStrings.Count);
      // During the Derby onboarding stage the first hint is always shown.
      if (ActiveUser.OnboardingState == OnboardingManager.eStage.Derby)
        hintIndex = 0;
      this.m_hintTitle.text = "HINTS";
      this.m_hintLabel.text = this.m_hintStrings[hintIndex];
    }
    if (overrideScreen == "DerbyResults" || overrideScreen == "ArcadeResults" || overrideScreen == "MainMenu")
      SettingsManager.ResetAmbientLight();
    this.m_loadingWheel.StartWheel();
    // Resetting the timer makes the first rotation wait a full TipTime after the chosen hint
    // appears.
    this.m_time = Time.time;
    this.HideLoadingProgress();
  }
}
