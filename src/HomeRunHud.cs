/*
 * Plays the home-run result panel as one coroutine. StartHomeRunAnimation resets every row to an
 * off-screen start and fills the labels. It then fades in and opens the backing, slides the
 * distance, streak, bonus-ball and record rows in with short staggered waits, and fades the
 * backing out. The fade-in and open steps wait on hasTweenFinished, a flag that one-shot tween
 * callbacks raise and the coroutine clears, so runs should not overlap. When the final fade ends,
 * FinishHudAnimation either hands control back to the main Hud or, in debug testing, replays a
 * sample run.
 */
using UnityEngine;
using System.Collections;

//Handles Tween Animation of Home Run Animation Back Gameboard
public class HomeRunHud : MonoBehaviour
{
	/// <summary>
	/// When ticked, Start plays a sample animation and FinishHudAnimation replays it endlessly
	/// instead of restoring the Hud.
	/// </summary>
	[SerializeField] private bool m_debugTesting 						        = false;
    /// <summary>
    /// Read only as the isAuthentic argument of the debug sample run.
    /// </summary>
    [SerializeField] private bool m_authentic                                   = false;
	[SerializeField] private GameObject HomeRunHudBacking						= null;
	[SerializeField] private UILabel m_distancePoints 							= null;
	[SerializeField] private UILabel m_distanceFt		 						= null;
	[SerializeField] private UILabel m_hrStreakPoints 							= null;
	[SerializeField] private UILabel m_hrMultiplier	  							= null;
    [SerializeField] private UILabel m_bonusBallLabel                            = null;
    [SerializeField] private UILabel m_bonusBallReward                           = null;
    [SerializeField] private UILabel m_launchAngle  							= null;
	[SerializeField] private UILabel m_exitVelocity 							= null;
	[SerializeField] private GameObject m_superNova								= null;
	[SerializeField] private GameObject DistanceContainer 						= null;
	[SerializeField] private GameObject HRContainer 							= null;
	[SerializeField] private GameObject StreakBanner							= null;
	[SerializeField] private GameObject LaunchAngleBanner						= null;
    [SerializeField] private GameObject BonusBallBanner                         = null;
    [SerializeField] private GameObject NewRecord								= null;
    [SerializeField] private UILabel m_newRecord                                = null;

    /// <summary>
    /// Raised by the onFinished callbacks of the fade-in and open tweens; the coroutine polls it
    /// every frame and clears it before the next wait.
    /// </summary>
    private bool hasTweenFinished												= false;
	/// <summary>
	/// Target height the backing widget opens to; both branches pick 22, so streak and non-streak
	/// panels open to the same height.
	/// </summary>
	private int m_blockHeight													= 0;
	private Hud m_hud															= null;
    
	/// <summary>
	/// Start positions sit far off the left edge (x from -500 to -800) so each row slides in
	/// sideways; the distance rows keep their y, while the streak and bonus-ball rows also travel
	/// upward to their end rows.
	/// </summary>
	static readonly Vector3 DistanceHeaderStartPos = new Vector3(-500.0f, -1.0f, 0.0f);
	static readonly Vector3 DistanceFeetStartPos = new Vector3(-500.0f, 1.0f, 0.0f);
	static readonly Vector3 DistancePtsStartPos = new Vector3(-700.0f, 0.0f, 0.0f);
    
	static readonly Vector3 DistanceHeaderEndPos = new Vector3(-10.0f, -1.0f, 0.0f);
	static readonly Vector3 DistanceFeetEndPos = new Vector3(33.0f, 1.0f, 0.0f);
	static readonly Vector3 DistancePtsEndPos = new Vector3(77.0f, 0.0f, 0.0f);

    /// <summary>
    /// The no-streak distance layout differs only in y: the header sits at 0 instead of -1 and the
    /// points at 8 instead of 0; the feet positions are identical.
    /// </summary>
    static readonly Vector3 DistanceHeaderNoHRStartPos = new Vector3(-500.0f, +0.0f, 0.0f);
    static readonly Vector3 DistanceFeetNoHRStartPos = new Vector3(-500.0f, 1.0f, 0.0f);
    static readonly Vector3 DistancePtsNoHRStartPos = new Vector3(-500.0f, +8.0f, 0.0f);

    static readonly Vector3 DistanceHeaderNoHREndPos = new Vector3(-10.0f, +0.0f, 0.0f);
    static readonly Vector3 DistanceFeetNoHREndPos = new Vector3(33.0f, 1.0f, 0.0f);
    static readonly Vector3 DistancePtsNoHREndPos = new Vector3(77.0f, +8.0f, 0.0f);

    static readonly Vector3 HRStreakHeaderStartPos = new Vector3(-500.0f, -56.0f, 0.0f);
    static readonly Vector3 HRStreakPtsStartPos = new Vector3(-500.0f, -46.0f, 0.0f);
    static readonly Vector3 HRMultiplierStartPos = new Vector3(-500.0f, -24.0f, 0.0f);

    static readonly Vector3 HRStreakHeaderEndPos = new Vector3(-10.0f, -25.0f, 0.0f);
    static readonly Vector3 HRMultiplierEndPos = new Vector3(22.0f, 1.0f, 0.0f);
    static readonly Vector3 HRStreakPtsEndPos = new Vector3(77.0f, -24.0f, 0.0f);

    static readonly Vector3 BonusBallHeaderStartPos = new Vector3(-800f, -80f, 0f);
    static readonly Vector3 BonusBallRewardStartPos = new Vector3(-800f, -48f, 0f);
    static readonly Vector3 BonusBallLabelStartPos = new Vector3(-800f, -70f, 0f);

    static readonly Vector3 BonusBallHeaderEndPos = new Vector3(-10.0f, -49f, 0f);
    static readonly Vector3 BonusBallRewardEndPos = new Vector3(22.0f, 1f, 0f);
    static readonly Vector3 BonusBallLabelEndPos = new Vector3(-10.0f, -48f, 0f);

    static readonly Vector3 LaunchAngleHeaderStartPos = new Vector3(-500.0f, 47.0f, 0.0f);
	static readonly Vector3 LaunchAngleStartPos = new Vector3(-500.0f, 1.0f, 0.0f);
	static readonly Vector3 LaunchAngleDegreesStartPos = new Vector3(-500.0f, -8.0f, 0.0f);
    
	static readonly Vector3 LaunchAngleHeaderEndPos = new Vector3(-10.0f, 47.0f, 0.0f);
	static readonly Vector3 LaunchAngleEndPos = new Vector3(22.0f, 1.0f, 0.0f);
	static readonly Vector3 LaunchAngleDegreesEndPos = new Vector3(34.0f, -8.0f, 0.0f);

	static readonly Vector3 LineStartPos = new Vector3(-700.0f, 1.0f, 0.0f);
	static readonly Vector3 LineEndPos = new Vector3(-55.0f, 1.0f, 0.0f);

	static readonly int HRStreakBlockHeight = 22;
	static readonly int NoHRStreakBlockHeight = 22;


    /// <summary>
    /// The supernova sits 10 units higher when the streak row is shown (y 102 against 92).
    /// </summary>
    static readonly Vector3 SuperNovaNoStreak = new Vector3(0.0f, 92.0f, 0.0f);
    static readonly Vector3 SuperNovaStreak = new Vector3(0.0f, 102.0f, 0.0f);

	static readonly Vector3 StartTweenScale = new Vector3(0.0f, 1.0f, 1.0f);
	static readonly Vector3 EndTweenScale = new Vector3(1.0f, 1.0f, 1.0f);


	void Start()
	{
		// Looked up once here; FinishHudAnimation depends on it to fade the Hud back in outside
		// debug testing.
		m_hud = FindObjectOfType (typeof(Hud)) as Hud;

        if(m_debugTesting)
        {
            performTestAnimation();
        }
	}
    
	private void performTestAnimation()
	{
        // Sample run with streak and record on, a Default ball so the bonus row stays hidden, and
        // a target multiplier of 1.
        StartCoroutine(StartHomeRunAnimation("200", "455", "400", "3", "28.3", "103.4", true, true, m_authentic, BallBase.eBallType.Default, 1));
	}

	/// <summary>
	/// Values arrive as preformatted strings and are shown as given, with "+" before both points
	/// values and "x " before the multiplier, so "3" reads "x 3". It must be started with
	/// StartCoroutine. isAuthentic hides the streak banner and the distance points. Any ballType
	/// other than Default adds the bonus-ball row.
	/// </summary>
	public IEnumerator StartHomeRunAnimation(string distancePoints, string distanceFeet, string homeRunStreakPoints, string homeRunMultiplier, string launchAngleString, string exitVelocityString, bool isStreak, bool isRecord, bool isAuthentic, BallBase.eBallType ballType, int hitTargetMultiplier)
	{

        // Resetting first puts every row back off-screen, collapses the backing to height 6 and
        // hides the record badge and supernova, so each run starts from the same state; the
        // distance start positions follow isStreak to match the end positions chosen below.
        ResetHudAnimation(isStreak);

        StreakBanner.gameObject.SetActive(!isAuthentic);

		m_distancePoints.text 		= "+" + distancePoints + " " ;
		m_distanceFt.text 			= distanceFeet + " ";
		m_hrStreakPoints.text 		= "+" + homeRunStreakPoints + " ";
		m_hrMultiplier.text 		= "x " + homeRunMultiplier;
		m_launchAngle.text 			= launchAngleString;
		m_exitVelocity.text 		= exitVelocityString;
		
		hasTweenFinished			= false;
		Vector3 distHeaderEndPos;
		Vector3 distPtsEndPos;
		Vector3 distFtEndPos;


		if (isStreak) {
            m_blockHeight					= HRStreakBlockHeight;
			distHeaderEndPos 				= DistanceHeaderEndPos;
			distPtsEndPos 					= DistancePtsEndPos;
			distFtEndPos 					= DistanceFeetEndPos;
			m_superNova.transform.localPosition = SuperNovaStreak;
		}else{
			m_blockHeight					= NoHRStreakBlockHeight;
			distHeaderEndPos 				= DistanceHeaderNoHREndPos;
			distPtsEndPos 					= DistancePtsNoHREndPos;
			distFtEndPos 					= DistanceFeetNoHREndPos;
			m_superNova.transform.localPosition = SuperNovaNoStreak;
		}

		yield return new WaitForSeconds(0.25f);


        TweenAlpha hrTween = TweenAlpha.Begin (HomeRunHudBacking, 0.1f , 1.0f);
		
		// The last argument registers the callback as one-shot, so it fires once for this tween
		// and does not pile up across replays.
		EventDelegate.Add (hrTween.onFinished, HRTweenFinished, true);
		while(hasTweenFinished == false)
		{
			yield return null;
		}
		hasTweenFinished			= false;

		// Grows the backing from the height 6 set in ResetHudAnimation to m_blockHeight over 0.25
		// s while the supernova fades in alongside; only the height tween's completion is awaited.
		TweenHeight openTween = TweenHeight.Begin (HomeRunHudBacking.GetComponent<UIWidget>(), 0.25f, m_blockHeight);
        EventDelegate.Add(openTween.onFinished, OpenTweenFinished, true);
        
        TweenAlpha superNovaTween = TweenAlpha.Begin(m_superNova.gameObject, 0.25f, 1.0f);

		while(hasTweenFinished == false)
		{
			yield return null;
		}
		hasTweenFinished			= false;

        // From here rows slide in with 0.1 s tweens, and each 0.1 s wait staggers them so they
        // land one after another.
        TweenPosition.Begin(DistanceContainer, 0.1f, distHeaderEndPos);
		yield return new WaitForSeconds(0.1f);

		TweenPosition.Begin(m_distanceFt.gameObject, 0.1f, distFtEndPos);
		// Authentic hits show the feet but not the distance points.
		if (!isAuthentic) {
			TweenPosition.Begin (m_distancePoints.gameObject, 0.1f, distPtsEndPos);
			yield return new WaitForSeconds (0.1f);
		}

		if (isStreak) {
			// Streak header first, then the points and multiplier move together.
			TweenPosition.Begin(HRContainer, 0.1f, HRStreakHeaderEndPos);
			yield return new WaitForSeconds(0.1f);
		
			TweenPosition.Begin(m_hrStreakPoints.gameObject, 0.1f, HRStreakPtsEndPos);

			TweenPosition lastTween = TweenPosition.Begin(m_hrMultiplier.gameObject, 0.1f, HRMultiplierEndPos);
		}

        if(ballType != BallBase.eBallType.Default)
        {
            // With no streak row, the bonus header and label move up 24 units into the streak
            // row's slot: header end (-10, -49) plus (0, 24) gives (-10, -25), the streak header's
            // end position.
            Vector3 streakOffset = Vector3.zero;
            if (!isStreak)
            {
                streakOffset = new Vector3(0.0f, 24f, 0.0f);
            }

            // Any bonus ball that is not Golden is labelled "MLBUCK BALL".
            string bonusBallType = ballType == BallBase.eBallType.Golden ? "GOLDEN BALL" : "MLBUCK BALL";
            m_bonusBallLabel.text = bonusBallType;

            // The reward comes from the tunable bonus-ball table, which is expected to hold an
            // entry for this ball type; the amount is truncated to an int.
            ObjectPersistence.TunableBonusBall bonusBallData = DatabaseManager.TunableDB.TunableData.BonusBalls.Find(x => x.BallType == ballType);
            int rewardQuantity = (int) bonusBallData.RewardAmount;
            string rewardType = "COINS";
            // The reward word stays "COINS" unless the ball is MLBuck, where a multiplier of 1
            // gives "MLBUCK" and any other value gives "SELTALOR".
            if( ballType == BallBase.eBallType.MLBuck )
            {
                rewardType = hitTargetMultiplier == 1 ? "MLBUCK" : "SELTALOR";
            }

            // The multiplier is shown only above 1: a Golden ball rewarding 50 with multiplier 3
            // reads "3x 50 COINS", and with multiplier 1 just "50 COINS".
            if( hitTargetMultiplier > 1 )
            {
                m_bonusBallReward.text = hitTargetMultiplier.ToString() + "x " + rewardQuantity.ToString() + " " + rewardType;
            }
            else
            {
                m_bonusBallReward.text = rewardQuantity.ToString() + " " + rewardType;   
            }

            TweenPosition.Begin(BonusBallBanner, 0.1f, BonusBallHeaderEndPos + streakOffset);
            yield return new WaitForSeconds(0.1f);

            TweenPosition.Begin(m_bonusBallLabel.gameObject, 0.1f, BonusBallLabelEndPos + streakOffset);
            TweenPosition lastTween = TweenPosition.Begin(m_bonusBallReward.gameObject, 0.1f, BonusBallRewardEndPos);
        }

        if (isRecord) {
			// The record badge fades in after a 0.15 s beat.
			yield return new WaitForSeconds(0.15f);
            TweenAlpha.Begin (NewRecord, 0.1f , 1.0f);
		}

		// Hold the full panel for one second before fading out.
		yield return new WaitForSeconds(1f);

		// The fade-out, and so FinishHudAnimation, happen only while the backing still exists.
		if(HomeRunHudBacking != null)
		{
			TweenAlpha recordTween = TweenAlpha.Begin (HomeRunHudBacking, 0.2f , 0.0f);
			EventDelegate.Add (recordTween.onFinished, FinishHudAnimation, true);
		}
    }

    /// <summary>
    /// Both finish callbacks do the same thing; the coroutine knows which wait is active.
    /// </summary>
    void HRTweenFinished ()
	{
		hasTweenFinished = true;
	}

	void OpenTweenFinished ()
	{
		hasTweenFinished = true;
	}

	/// <summary>
	/// Runs when the backing's fade-out ends. Outside debug testing it fades the Hud back to full
	/// and clears the Hud's isHomeRunPlaying flag. In debug testing it resets to the streak layout
	/// and restarts the sample.
	/// </summary>
	void FinishHudAnimation ()
	{
        if(m_debugTesting)
        {
            ResetHudAnimation(true);
            performTestAnimation();
        }
        else
        {
            m_hud.FadeHud(1.0f);
            m_hud.isHomeRunPlaying = false;
        }
	}

	/// <summary>
	/// Snaps everything to its start state without tweening; isStreak only selects which distance
	/// start positions to use.
	/// </summary>
	void ResetHudAnimation(bool isStreak)
	{
		Vector3 distHeaderStartPos;
		Vector3 distPtsStartPos ;
		Vector3 distFtStartPos ;
		
		if (isStreak) {
			distHeaderStartPos 	= DistanceHeaderStartPos;
			distPtsStartPos 	= DistancePtsStartPos;
			distFtStartPos 		= DistanceFeetStartPos;
		}else{
			distHeaderStartPos 	= DistanceHeaderNoHRStartPos;
			distPtsStartPos 	= DistancePtsNoHRStartPos;
			distFtStartPos 		= DistanceFeetNoHRStartPos;
		}
        
		// Height 6 is the collapsed size the open tween grows from.
		HomeRunHudBacking.GetComponent<UIWidget>().height = 6;
		NewRecord.GetComponent<UIWidget>().alpha = 0.0f;
		
		DistanceContainer.transform.localPosition = distHeaderStartPos;
		HRContainer.transform.localPosition = HRStreakHeaderStartPos;
        BonusBallBanner.transform.localPosition = BonusBallHeaderStartPos;
        m_distanceFt.transform.localPosition = distFtStartPos;
		m_distancePoints.transform.localPosition = distPtsStartPos;
		m_hrStreakPoints.transform.localPosition = HRStreakPtsStartPos;
        m_hrMultiplier.transform.localPosition = HRMultiplierStartPos;
        m_bonusBallLabel.transform.localPosition = BonusBallLabelStartPos;
        m_bonusBallReward.transform.localPosition = BonusBallRewardStartPos;

        m_superNova.GetComponent<UIWidget>().alpha = 0.0f;
    }
}
