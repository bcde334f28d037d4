/*
 * Shows tutorial help pages one at a time. OnStart loads the localized pages in order until a key
 * has no translation, and PopulateNext writes the next page to the label. While shown it stops the
 * HUD from pausing, and after transitioning out it re-allows pausing and unpauses the game.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialMode : ScreenBase
{
    [SerializeField]
    private UILabel m_bodyLabel;

	private readonly List<string> m_helpInfo = new List<string>();
    private int m_infoIndex;

    private readonly string KEY_FORMAT = "$TutorialMode_Popup{0}";

    public int InfoIndex
    {
        set { this.m_infoIndex = value; }
    }

    public override void OnStart()
    {
		this.m_helpInfo.Clear();

        int i = 0;
        while (true)
        {
            // Keys run $TutorialMode_Popup0, 1, 2 and so on. A missing translation returns the key
            // itself and ends the loop, so pages 0 to 2 existing gives 3 pages.
            var key = string.Format(this.KEY_FORMAT, i++);
            var text = Localization.Localize(key);

            if (text == key) { break; }
            this.m_helpInfo.Add(text);
        }
		
		base.TransitionIn();
    }

    protected override void OnShow()
    {
        if (ScreenManager.GetLoadedScreen<Hud>("Hud") != null) { ScreenManager.GetLoadedScreen<Hud>("Hud").CanPause = false; }
    }

    public override void TransitionOutComplete()
    {
        if (ScreenManager.GetLoadedScreen<Hud>("Hud") != null) { ScreenManager.GetLoadedScreen<Hud>("Hud").CanPause = true; }
		base.TransitionOutComplete();

        GameManagerBase.Unpause();
    }

    /// <summary>
    /// Returns false once the index passes the last page, leaving the label unchanged. InfoIndex
    /// can rewind it.
    /// </summary>
    public bool PopulateNext()
    {
        var hasNext = false;

        if (this.m_infoIndex < this.m_helpInfo.Count)
        {
            this.m_bodyLabel.text = this.m_helpInfo[this.m_infoIndex];
            this.m_bodyLabel.MakePixelPerfect();
            this.m_infoIndex += 1;
            hasNext = true;
        }

        return hasNext;
    }

    /// <summary>
    /// Reloads the pages when the language changes.
    /// </summary>
    private void OnLocalize()
    {
        this.OnStart();
    }

    private void OnContinueClicked()
    {
        ScreenManager.ShowScreen("Hud", false);
    }
}
