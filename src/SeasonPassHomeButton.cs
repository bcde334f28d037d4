using UnityEngine;
public class SeasonPassHomeButton : MonoBehaviour
{
    [SerializeField] private UILabel seasonName;
    [SerializeField] private UILabel nextLevelLabel;
    [SerializeField] private GameObject notification;
    [SerializeField] private UIProgressBar progressBar;

    /// <summary>
    /// Source of truth used by MainHomeScreen to display seasonpass information.
    /// If the game can provide a season, this button will stay active on the home button.
    /// </summary>
    public void SetupButton()
    {
        // With no active season the whole button is hidden. Otherwise it is switched back on
        // explicitly, because an earlier call may have hidden it.
        ObjectPersistence.Season season = SeasonPassManager.GetActiveSeason();
        if( season == null )
        {
            // no season, turn off what's necessary and then leave
            gameObject.SetActive( false );
            return;
        }

        gameObject.SetActive( true );

        ObjectPersistence.SeasonProgress progress = DatabaseManager.ActiveUser.GetProgressForSeason( season );

        seasonName.text = season.name;

        // Calculate the 0-1 of percent progression toward the next level.
        ObjectPersistence.MilestoneProgress mp = new ObjectPersistence.MilestoneProgress( season, progress );

        // The bar takes a 0-1 fraction, for example 0.25 when a quarter of the way to the next
        // milestone.
        progressBar.value = mp.CurrentMilestonePercentComplete();
        nextLevelLabel.text = mp.nextMilestoneLevel.ToString();

        // The badge is shown only while the season progress reports uncollected rewards.
        notification.SetActive( progress.HasUncollectedRewards() );
    }
}
