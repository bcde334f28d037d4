/*
 * A UI row that shows one arcade objective and animates the player's progress on it after a game.
 * SetUp and UpdateRow fill in the labels, the reward colour and the bar. The bar starts from the
 * step recorded before the match, unless the row is new. A caller yields on StartRowUpdate, which
 * rolls the score label and bar up to the current step. It then either finishes after a short
 * pause, or processes the completed objective, plays a fanfare and slides the paired m_nextRow in
 * with the next objective. Skipping spends the skip cost and runs the same slide. The shared
 * m_isProcessed flag tells the waiting coroutine when the row is done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CYVERA.Analytics;

using System;

public class ObjectiveResultsRow : MonoBehaviour
{
   
    [SerializeField] private UILabel 	m_objectiveTitle;
    [SerializeField] private UILabel	m_objectiveDescription;
    [SerializeField] private UISprite	m_typeIcon;
    [SerializeField] private UISprite	m_singlePlayIcon;
    [SerializeField] private UILabel	m_completeEarnings;
    [SerializeField] private UILabel	m_completeEarningsType;
    [SerializeField] public LevelBar	m_objectiveRowFillBar;
    [SerializeField] private UnityEngine.GameObject	m_skipButton;


	/// <summary>
	/// Companion row that slides into this row's place during a skip or after completion. Both
	/// transition paths read its objective, so it must be assigned.
	/// </summary>
	[SerializeField] private ObjectiveResultsRow m_nextRow;
	[SerializeField] private UISprite	m_rowRewardBacking;
	[SerializeField] private UISprite	m_rowHighlight;
	[SerializeField] private UISprite	m_fanfareHighlight;

	[SerializeField] private UILabel	m_currentObjectiveScore;
    [SerializeField] private UILabel	m_requiredObjectiveScore;


    private TweenPosition outTween;
    private TweenPosition inTween;

    //Colors for the backing
    private Color buttonColorCoins = new Color(236.0f/255, 170.0f/255, 13.0f/255);
    private Color buttonColorSeltaLor = new Color(0.0f, 80.0f/255, 182.0f/255);

	/// <summary>
	/// Horizontal slide distance: the outgoing row tweens to -398, then TweenInComplete parks it at
	/// +398.
	/// </summary>
	private float m_objectiveTransPos = 398.0f;
    private float m_objectiveTransTime = 0.3f;

    private float m_fillAmount = 0.0f;
	/// <summary>
	/// Step value the bar and score roll-up start from: the prematch step, or 0 for a freshly
	/// loaded row.
	/// </summary>
	private float m_postStep = 0.0f;
    public ObjectPersistence.ObjectiveDataGroup m_objective;

	/// <summary>
	/// Set true by WaitABit or TweenInComplete; StartRowUpdate keeps yielding until it is true.
	/// </summary>
	public bool m_isProcessed = false;

    public string ObjectiveID
    {
        get { return m_objective.ID; }
    }

    public  void SetUp( ObjectPersistence.ObjectiveDataGroup objective, bool isNewRow = false  )
    {
        m_objective = objective;
        m_objectiveTitle.text = objective.Title.ToUpper();
		m_objectiveDescription.text = objective.DisplayDescription;
        
		// Starts at "0"; RollUpObjectiveStep later overwrites it with counting values.
		m_currentObjectiveScore.text = "0";
        m_requiredObjectiveScore.text =  objective.CurrentRequirementValue.ToString();
        UpdateRow(isNewRow);
    }

    public  void UpdateRow(bool isNewRow = false)
    {
        
       // A new row shows an empty bar; otherwise the bar shows progress from before this match, so
       // the roll-up visibly adds this game's gain.
       if (isNewRow)
       {
        m_postStep = 0;
       }
        else
       {
           m_postStep = ArcadeObjectivesManager.Instance.GetPrematchObjectiveStep(m_objective.Difficulty, m_objective.Stadium);
           
       }

        // Worked example: a prematch step of 3 with a requirement of 10 gives 0.3. Steps above the
        // requirement clamp to a full bar.
        float percentageComplete = Mathf.Clamp(m_postStep/m_objective.CurrentRequirementValue, 0.0f, 1);

        Currency.Type curType;
        
		// Every reward type other than Coins is displayed as SeltaLor.
		if(m_objective.RewardType == Currency.Type.Coins)
        {
            curType = Currency.Type.Coins;
        }
        else
        {
            curType = Currency.Type.SeltaLor;
        }

		m_rowRewardBacking.color = (curType == Currency.Type.Coins) ? buttonColorCoins : buttonColorSeltaLor;
		// The bar text shows the current step floored, while the fill still shows the prematch
		// fraction until the roll-up runs.
		string percentageBarText = Mathf.FloorToInt(m_objective.CurrentStep).ToString();
		m_objectiveRowFillBar.ShowInfo(m_objective.CurrentRequirementValue.ToString(), percentageComplete, percentageBarText);
        
        m_completeEarnings.text = m_objective.Reward.ToString();
        m_completeEarningsType.text =  ( ( curType == Currency.Type.Coins ) ? "[coin]" : "[buck]" );

        m_typeIcon.spriteName = ArcadeObjectivesManager.ParseSpriteName( m_objective.SpriteName );
        // A value of 1 marks an objective whose progress resets after each game; only those show
        // the single-play icon.
        if( m_objective.ResetAfterGame == 1)
        {
            m_singlePlayIcon.gameObject.SetActive(true);
        }
        else
        {
            m_singlePlayIcon.gameObject.SetActive(false);
        }

    }


    public  void SetRowActive( bool active)
    {
        m_skipButton.SetActive(active);
    }

	public  void OnSkipClicked()
	{
	}

	public void onSkipObjectiveCallback()
	{
		// The cost is charged in SkipCostType, which may differ from the reward currency.
		int cost = m_objective.SkipCost;
		

		
		if(m_objective.SkipCostType == Currency.Type.Coins)
		{
			DatabaseManager.ActiveUser.Coins -= cost;
		}
		else
		{
			DatabaseManager.ActiveUser.SeltaLor -= cost;
		}		
		
		
		
		// ObjectiveRepValue is the index in RequirementValues of the string form of the current
		// requirement, or -1 when no entry matches. ObjectivePercComp is CurrentStep divided by
		// the requirement, times 100, with "%" appended.
		Dictionary<string, object> eventData = new Dictionary<string, object>()
		{
			{ EventNames.ObjectiveName, m_objective.DisplayDescription },
			{ EventNames.ObjectiveStadium, DatabaseManager.StadiumDB.GetStadiumNameFromID( m_objective.Stadium ) },
			{ EventNames.ObjectiveDifficulty, m_objective.Difficulty.ToString() },
			{ EventNames.ObjectiveSequence, m_objective.Sequence.ToString() },
			{ EventNames.ObjectiveMagnitude, m_objective.CurrentRequirementValue.ToString() },
			{ EventNames.ObjectiveRepValue, m_objective.RequirementValues.FindIndex( delegate(string value) { return value == m_objective.CurrentRequirementValue.ToString(); } ).ToString() },
			{ EventNames.ObjectiveReward, m_objective.Reward.ToString() },
			{ EventNames.ObjectiveRewardType, m_objective.RewardType.ToString() },
			{ EventNames.ObjectiveSkipCost, m_objective.SkipCost.ToString() },
			{ EventNames.ObjectiveSkipCostType, m_objective.SkipCostType.ToString() },
			{ EventNames.ObjectivePercComp, m_objective.CurrentStep / m_objective.CurrentRequirementValue * 100.0f + "%" }
		};
		CYVERA.Analytics.AnalyticsManager.Track(CYVERA.Analytics.EventNames.SkipObjective, eventData);
		
		// Saves locally first. When online, the handler is subscribed before the tracker update is
		// sent; when offline, the spend is recorded as a negative currency transaction.
		DatabaseManager.UserDb.SaveList();
		if (DerbyNetwork.Instance.HasInternetConnection())
		{
			DerbyNetwork.Instance.UpdateUserTrackerHandler += DerbyNetwork.Instance.HandleUpdateUserTracker;
			DerbyNetwork.Instance.UpdateUserTrackerData();
		}
		else
		{
			OfflineTransactionManager.Instance.AddCurrencyTransaction(m_objective.SkipCostType, cost*-1);
		}

		
		//Transistion To the Next Objective
        float yLoc = this.gameObject.transform.localPosition.y;
 
        // Slide target: off to the left by the slide distance at the same height. curPos, with x
        // at 0, is where the next row comes to rest.
        Vector3 newPos = new Vector3(-m_objectiveTransPos, yLoc, 0.0f);

        Vector3 curPos = new Vector3(0.0f, yLoc, 0.0f);


		// The skip is applied under the next row's objective ID, difficulty and stadium. That row
		// is then reloaded with the resulting active objective as a new row, so its bar starts
		// empty.
		ArcadeObjectivesManager.SkipObjective(m_nextRow.m_objective.ID ,m_nextRow.m_objective.Difficulty, m_nextRow.m_objective.Stadium);
		
		m_nextRow.SetUp( ArcadeObjectivesManager.GetActiveObjective(m_nextRow.m_objective.Difficulty, m_nextRow.m_objective.Stadium), true);
		

		inTween = TweenPosition.Begin(m_nextRow.gameObject, m_objectiveTransTime, curPos);
		inTween.method = UITweener.Method.EaseOut;

		outTween = TweenPosition.Begin(this.gameObject, m_objectiveTransTime, newPos);
		outTween.method = UITweener.Method.EaseOut;

		// This row reloads the active objective for its own difficulty and stadium before sliding
		// off. The onFinished delegate is added as one-shot, so it does not stack across repeated
		// skips.
		this.SetUp(ArcadeObjectivesManager.GetActiveObjective(m_objective.Difficulty, m_objective.Stadium));
        //Transition to complete to end
        EventDelegate.Add(outTween.onFinished, this.TweenInComplete, true);

		
	}

    /// <summary>
    /// Runs after the fanfare. Unlike the skip path, it asks for the next objective, and the
    /// incoming row lands at this row's current position rather than at x 0.
    /// </summary>
    public void TransitionInNewObjective()
    {
        m_nextRow.gameObject.SetActive(true);
        Vector3 curPos = this.gameObject.transform.localPosition;
        Vector3 newPos = new Vector3(-m_objectiveTransPos, curPos.y, 0.0f);

       
        Vector3 endPosition = curPos;

        ObjectPersistence.ObjectiveDataGroup nextObj = ArcadeObjectivesManager.GetNextObjective( m_nextRow.m_objective.Difficulty, m_nextRow.m_objective.Stadium );

        //Transistion To the Next Objective
        m_nextRow.SetUp( nextObj, true );

        inTween = TweenPosition.Begin(m_nextRow.gameObject, m_objectiveTransTime, endPosition);
        inTween.method = UITweener.Method.EaseOut;

        outTween = TweenPosition.Begin(this.gameObject, m_objectiveTransTime, newPos);
        outTween.method = UITweener.Method.EaseOut;

        SetUp( nextObj );
        EventDelegate.Add(outTween.onFinished, this.TweenInComplete, true);
    }

    /// <summary>
    /// Moves the finished row to the right-hand side, so whatever tween moves it next starts from
    /// there. Also releases StartRowUpdate and hides the row.
    /// </summary>
    public void TweenInComplete()
    {
        Vector3 curPos = this.gameObject.transform.localPosition;
        curPos.x = m_objectiveTransPos;
        this.gameObject.transform.localPosition = curPos;
		m_isProcessed = true;
		this.gameObject.SetActive(false);
    }



   


    public IEnumerator StartRowUpdate()
    {
        m_rowHighlight.gameObject.SetActive(true);
        RollUpObjectiveStep( );
        while (!m_isProcessed)
        {
            yield return null;
        }
    }



    /// <summary>
    /// Worked example: a current step of 7 with a requirement of 10 gives a target fill of 0.7. The
    /// score label counts from m_postStep up to 7 over 0.5 seconds.
    /// </summary>
    private void RollUpObjectiveStep()
    {
        m_fillAmount = Mathf.Clamp(m_objective.CurrentStep/m_objective.CurrentRequirementValue, 0.0f, 1);
	
       
        UIRollUpLabel tween = UIRollUpLabel.Begin(m_currentObjectiveScore.gameObject, m_postStep, m_objective.CurrentStep, 0.5f);
        tween.onUpdate =  this.RollUpObjectiveStepUpdate;
		tween.onComplete = this.RollUpObjectiveStepComplete;

        // The fill sound plays only when there is something to fill.
        if (m_fillAmount != 0.0f)
        {
            AudioController.Play("UI_BarFill");
        }
    }

    private void RollUpObjectiveStepUpdate(object value)
    {
        
        // Each tick advances the bar by deltaTime times the target, so it gains the target's share
        // per second. For example, with a target of 0.7 and a 0.02 s frame, it gains 0.014, capped
        // at the target.
        if (m_objectiveRowFillBar.GetFillPercentage() < 1.0f && m_objectiveRowFillBar.GetFillPercentage() <= m_fillAmount )
        {
            float fillValue = m_objectiveRowFillBar.GetFillPercentage() + (Time.deltaTime * m_fillAmount);
            if (fillValue > m_fillAmount)
            {
                fillValue = m_fillAmount;
            }
			m_objectiveRowFillBar.SetFillPercentage(fillValue, false);
        }

        // The tween reports a boxed value that is cast to float, then floored for display.
        string percentageBarText = Mathf.FloorToInt((float)value).ToString();
        m_currentObjectiveScore.text = percentageBarText;
    }

    private void RollUpObjectiveStepComplete()
    {
        // Not yet complete: single-game objectives lose their progress, and the row ends after
        // WaitABit. Complete: the manager processes the reward, and the row ends only when the
        // slide's TweenInComplete fires.
        if (m_objective.CurrentStep < m_objective.CurrentRequirementValue)
        {
            if (m_objective.ResetAfterGame == 1)
            {
                m_objective.ResetProgress();
            }

                this.StartCoroutine(WaitABit());
        }
        else
        {
            ArcadeObjectivesManager.Instance.ProcessCompletedObjective( m_objective);

			this.StartCoroutine(FanfareAndNextObjective());

            
           
        }

        if (AudioController.IsPlaying("UI_BarFill"))
        {
            AudioController.Stop("UI_BarFill");
        }
        // Runs on both branches, before the wait or fanfare coroutines finish.
        ArcadeObjectivesManager.Instance.SaveObjectivesProgress();
    }

    private IEnumerator WaitABit()
    {
        yield return new WaitForSeconds(0.2f);
        m_rowHighlight.gameObject.SetActive(false);
		m_isProcessed = true;
    }

	private IEnumerator FanfareAndNextObjective()
	{
		// The highlight fades as time squared, from 0.81 to 0 over 0.9 seconds. The null checks
		// let rows without a fanfare sprite skip the visual.
		float time = 0.9f;
		while (time > 0.0f)
		{
            if (m_fanfareHighlight != null)
            {
                m_fanfareHighlight.alpha = time * time;
            }
			time -= Time.deltaTime;
			
			yield return null;
		}

        if (m_fanfareHighlight != null)
        {
            m_fanfareHighlight.alpha = 0;
        }

        AudioController.Play("UI_Board_TransIn");
        TransitionInNewObjective();
		
	}
}
