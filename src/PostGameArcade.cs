/*
 * Fills the arcade post-game summary each time the screen transitions in: it saves the user list,
 * then reads home runs, best streak and points from the scene's BallArcade and the duration from
 * its Timer into labels. It then switches music, ducks audio when an AudioManager exists, and runs
 * the base transition last. The next button stores ResultScreen under OverrideDefaultScreen before
 * loading the front end.
 */
using UnityEngine;


public class PostGameArcade : ScreenBase
{
    public UILabel m_homeRunsLabel;
    public UILabel m_bestHomeRunStreakLabel;
    public UILabel m_gameDurationLabel;
    public UILabel m_scoreLabel;
    public UILabel m_bestScoreLabel;

    private StadiumCamera m_stadiumCamera;
    private AudioManager audioManager;
    private BallArcade m_ballArcade;
    private Timer m_timer;

    public override void TransitionIn()
    {
        //save user data so if they quit out of the app after this point, I'll know....
        DatabaseManager.UserDb.SaveList();

        // The AudioManager is searched for only while the field is null, but BallArcade and Timer
        // are looked up again on every transition.
        if (audioManager == null)
        {
            audioManager = FindObjectOfType(typeof(AudioManager)) as AudioManager;
        }

        m_ballArcade = FindObjectOfType(typeof(BallArcade)) as BallArcade;
        m_timer = FindObjectOfType(typeof(Timer)) as Timer;

        m_bestHomeRunStreakLabel.text = m_ballArcade.BestHRStreak.ToString();
        m_homeRunsLabel.text = m_ballArcade.HRCount.ToString();
        m_scoreLabel.text = m_ballArcade.TotalPoints.ToString();

        System.DateTime date;
        int bestScoreFromDB = (int)DatabaseManager.ActiveUser.GetRecord(StatsTracker.eStatType.Score, false, true, out date);

        // The best score shown is the larger of the stored record and this game's total points.
        if (bestScoreFromDB < m_ballArcade.TotalPoints)
        {
            bestScoreFromDB = m_ballArcade.TotalPoints;
        }

        m_bestScoreLabel.text = bestScoreFromDB.ToString();

        int total = m_timer.TotalTime;
        // Splits the timer total, so 125 gives 2 and 5, shown as 02:05 by the D2 format.
        int minutes = total / 60;
        int seconds = total % 60;

        m_gameDurationLabel.text = string.Format("{0}:{1}", minutes.ToString("D2"), seconds.ToString("D2"));

        AudioController.PlayMusic("PauseMenu_Loop");

        if (audioManager)
        {
            audioManager.SetAudioDucker(0.0f, 0.5f, 0.8f);
        }

        base.TransitionIn();
    }

    public override void TransitionInComplete()
    {
        base.TransitionInComplete();
    }

    private void OnNextClicked()
    {
        PlayerPrefs.SetString("OverrideDefaultScreen", "ResultScreen");
        ScreenManager.LoadToFrontEnd();
    }
}
