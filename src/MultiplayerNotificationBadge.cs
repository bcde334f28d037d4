/*
 * Shows a game-count badge for one game mode, with that mode's icon and count, and hides its
 * children when the count is zero. Update calls Setup whenever the count differs from the stored
 * one or the visibility disagrees with it, unless Hide was told to keep the badge hidden.
 */
using UnityEngine;

public class MultiplayerNotificationBadge : MonoBehaviour
{
  private readonly string[] m_iconByGameMode = new string[2]
  {
    "AuthenticIcon",
    "ArcadeIcon"
  };
  [SerializeField]
  private UISprite m_modeIcon;
  [SerializeField]
  private UILabel m_gamesCount;
  [SerializeField]
  private eGameMode m_gameMode;
  private int m_numGames;
  private bool m_stayHidden;
  private bool m_isVisible = true;

  public int NumGames
  {
    get
    {
      return this.m_numGames;
    }
  }

  public bool StayHidden
  {
    set
    {
      this.m_stayHidden = value;
    }
  }

  private void Update()
  {
    if (this.m_stayHidden || this.m_gameMode == eGameMode.Unknown)
      return;
    int numGames = 0;
    if (numGames == this.m_numGames && (numGames <= 0 || this.m_isVisible) && (numGames != 0 || !this.m_isVisible))
      return;
    this.Setup();
  }

  public void Setup()
  {
    if (this.m_gameMode == eGameMode.Unknown)
    {
      UnityEngine.Debug.LogError("Cannot setup with unknown mode");
    }
    else
    {
      // The icon index is the mode's numeric value minus one.
      this.m_modeIcon.spriteName = this.m_iconByGameMode[(int) (this.m_gameMode - 1)];
      this.m_numGames = 0;
      this.m_gamesCount.text = "0";
      NGUITools.SetActiveChildren(this.gameObject, this.m_numGames > 0);
      this.m_isVisible = this.m_numGames > 0;
    }
  }

  public void Hide(bool stayHidden = false)
  {
    NGUITools.SetActiveChildren(this.gameObject, false);
    this.m_isVisible = false;
    // With stayHidden true, Update stops re-showing the badge until StayHidden is set back to
    // false.
    this.m_stayHidden = stayHidden;
  }

  public bool HasGamesToShow()
  {
    return this.m_numGames > 0;
  }
}
