/*
 * One row of a live multiplayer leaderboard: SetInfo fills the place, name and home-run text and
 * the local-player highlight, Hide makes the row invisible at once, and PlayShow fades it in.
 */
using System.Collections;
using UnityEngine;

public class MPLiveLeaderboardRow : MonoBehaviour
{
    [SerializeField] private UIWidget containerWidget;

    [SerializeField] private GameObject localHighlight;

    [SerializeField] private UILabel placeLabel;

    [SerializeField] private UILabel nameLabel;

    [SerializeField] private UILabel hrLabel;

    public void Hide()
    {
        containerWidget.alpha = 0.0f;
    }

    /// <summary>
    /// Returns the coroutine so a caller can yield on it; it ends after 0.06 s, while the 0.1 s
    /// alpha tween is still running.
    /// </summary>
    public Coroutine PlayShow()
    {
        return StartCoroutine(ShowCoroutine());
    }

    private IEnumerator ShowCoroutine()
    {
        TweenAlpha.Begin(containerWidget.gameObject, 0.1f, 1.0f);
        yield return new WaitForSeconds(0.06f);
    }

    public void SetInfo(int place, string name, int hrs, bool isUser, bool hasBye)
    {
        placeLabel.text = place.ToString();
        nameLabel.text = name;

        // A bye overrides the count. A negative count shows "---", 1 shows "1 HR", and 0 or
        // anything above 1 uses "HRs".
        if (hasBye)
        {
            hrLabel.text = "BYE";
        }
        else if (hrs >= 0)
        {
            if (hrs == 1)
            {
                hrLabel.text = string.Format("{0} HR", hrs);
            }
            else
            {
                hrLabel.text = string.Format("{0} HRs", hrs);
            }
        }
        else
        {
            hrLabel.text = "---";
        }

        if (isUser)
        {
            localHighlight.SetActive(true);
        }
        else
        {
            localHighlight.SetActive(false);
        }

    }
}
