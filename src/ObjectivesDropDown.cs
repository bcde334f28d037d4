/*
 * Pause-style screen shown during play that lists the active arcade objectives for the stadium in
 * use. TransitionIn switches to the pause music loop, notes whether the tense loop was playing,
 * ducks audio and pushes the HUD to z 51 after saving its earlier z. The objective rows are filled
 * in by a coroutine once the database is ready. OnResumeClicked reverses these steps: it shows the
 * HUD screen, unpauses, restores ducking and music, and moves the HUD back to its saved z.
 * m_screenClosing lets TransitionOutComplete unpause as well.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectivesDropDown : ScreenBase
{	
    public GameObject m_backingPanel;

	[SerializeField] private ObjectiveRow m_easyRow;
	[SerializeField] private ObjectiveRow m_mediumRow;
	[SerializeField] private ObjectiveRow m_hardRow;
    [SerializeField] private ObjectiveRow m_nextEasyRow;
    [SerializeField] private ObjectiveRow m_nextMediumRow;
    [SerializeField] private ObjectiveRow m_nextHardRow;
    
    private StadiumCamera m_stadiumCamera;
    private Hud m_hud;

    
    private AudioManager audioManager = null;

    /// <summary>
    /// Set when the tense loop was playing on entry; OnResumeClicked restarts that loop and clears
    /// the flag.
    /// </summary>
    private bool m_tenseMusic;

    /// <summary>
    /// The HUD's z from before it was pushed to 51; restored on resume.
    /// </summary>
    private float m_hudZPosition;

    /// <summary>
    /// Cleared on TransitionIn and set only by OnResumeClicked, so TransitionOutComplete unpauses
    /// only when the screen leaves through resume.
    /// </summary>
    private bool m_screenClosing;

    protected override void OnShow()
    {

        m_backingPanel.SetActive(true);
        base.OnShow();

    }

    public void TransitionInStarted()
    {
        
    }

    public override void TransitionIn()
    {

        m_screenClosing = false;

        if (audioManager == null)
        {
            // The AudioManager is looked up once and cached, while the HUD lookup below runs on
            // every entry.
            audioManager = (AudioManager)FindObjectOfType(typeof(AudioManager));
        }

        m_hud = ((Hud)FindObjectOfType(typeof(Hud)));

    
        if (AudioController.IsPlaying("Music_TenseLoop"))
        {
            m_tenseMusic = true;
        }


        if (!AudioController.IsPlaying("PauseMenu_Loop"))
        {
            AudioController.PlayMusic("PauseMenu_Loop");
        }

        if (audioManager != null)
        {
           
            // Applied only when an AudioManager exists; OnResumeClicked sets the ducker to 1.0f,
            // 1.0f, 0.8f.
            audioManager.SetAudioDucker(0.0f, 0.35f, 0.8f);
        }


        if (m_hud)
        {
            // The save is skipped when the HUD is already at 51, so a second entry without a
            // resume keeps the earlier z instead of storing 51.
            if (m_hud.gameObject.transform.localPosition.z != 51.0f)
            {
                m_hudZPosition = m_hud.gameObject.transform.localPosition.z;
            }

            //Move the hud down to prevent classic pill HUD from showing through the pause menu
            m_hud.gameObject.transform.localPosition = new Vector3(m_hud.gameObject.transform.localPosition.x, m_hud.gameObject.transform.localPosition.y, 51);
        }

        base.TransitionIn();

        StartCoroutine(PopulateDataWhenReady());
    }

    public override void TransitionOut()
    {
        m_backingPanel.SetActive(false);
        base.TransitionOut();
    }

    public override void TransitionOutComplete()
    {
        if (m_screenClosing)
        {
            GameManagerBase.Unpause();
        }

        base.TransitionOutComplete();
    }

    private IEnumerator PopulateDataWhenReady()
    {
        // Waits one frame at a time until the database is ready, because the rows read the active
        // user's stadium.
        while (!DatabaseManager.IsReady())
        {
            yield return null;
        }

		// Set-up current objectives
		m_easyRow.SetUp(ArcadeObjectivesManager.GetActiveObjective(0, DatabaseManager.ActiveUser.StadiumUsed));
		// Indexes 0, 1 and 2 map to the easy, medium and hard rows.
		m_mediumRow.SetUp(ArcadeObjectivesManager.GetActiveObjective(1, DatabaseManager.ActiveUser.StadiumUsed));
		m_hardRow.SetUp(ArcadeObjectivesManager.GetActiveObjective(2, DatabaseManager.ActiveUser.StadiumUsed));

        //Set-up next objective
        m_nextEasyRow.SetUp(ArcadeObjectivesManager.GetActiveObjective(0, DatabaseManager.ActiveUser.StadiumUsed));
        m_nextMediumRow.SetUp(ArcadeObjectivesManager.GetActiveObjective(1, DatabaseManager.ActiveUser.StadiumUsed));
        m_nextHardRow.SetUp(ArcadeObjectivesManager.GetActiveObjective(2, DatabaseManager.ActiveUser.StadiumUsed));
    }

    public void OnResumeClicked()
    {
        m_screenClosing = true;
        ScreenManager.Background.SetVisible(false);
        ScreenManager.ShowScreen("Hud", true);
        // m_hud comes from TransitionIn, so resume depends on that entry having run.
        m_hud.ResumeGame();

        GameManagerBase.Unpause();

        if (audioManager != null)
        {
            audioManager.SetAudioDucker(1.0f, 1.0f, 0.8f);
        }

        AudioController.Stop("PauseMenu_Loop");

        if (m_tenseMusic)
        {
            AudioController.PlayMusic("Music_TenseLoop");
            m_tenseMusic = false;
        }

        // The crowd bed restarts only if it is not already playing, so it never plays twice.
        if (!AudioController.IsPlaying("Crowd_Bed_Low"))
        {
            AudioController.Play("Crowd_Bed_Low");
        }

        if (m_hud)
        {
            //Move the Hud back to its original z-position
            m_hud.gameObject.transform.localPosition = new Vector3(m_hud.gameObject.transform.localPosition.x, m_hud.gameObject.transform.localPosition.y, m_hudZPosition);
        }
    }
}
