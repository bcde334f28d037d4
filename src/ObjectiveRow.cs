/*
 * Shows one arcade objective as a UI row: title, description, progress bar, reward amount and
 * currency, type icon, and a skip button in the reward currency. SetUp binds an objective and
 * calls UpdateRow to draw it. Skipping goes through a purchase popup. On OK, the skip cost is
 * deducted and saved, an analytics event is logged, the change is synced or queued offline, and
 * the objective is advanced through ArcadeObjectivesManager. The linked next row is then loaded
 * with the new objective and slid into this row's place, while this row slides out, is reloaded
 * and parked to the side.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ObjectiveRow : MonoBehaviour
{
	//Unity variables
	#region SerializeField

	[SerializeField] private UILabel m_objectiveTitle;
	[SerializeField] private UILabel m_objectiveDescription;
	[SerializeField] private UISprite m_typeIcon;
	[SerializeField] private UISprite m_singlePlayIcon;
	[SerializeField] private UILabel m_completeEarnings;
	[SerializeField] private UILabel m_completeEarningsType;
	[SerializeField] private LevelBar m_objectiveRowFillBar;
	[SerializeField] private GameObject m_skipButtons;
	[SerializeField] private UIButton m_skipButtonCoins;
	[SerializeField] private UIButton m_skipButtonBucks;
	[SerializeField] private UISprite m_rowOverlay;
	[SerializeField]private ObjectiveRow m_nextRow;
	[SerializeField]private UISprite m_rowRewardBacking;
	private TweenPosition outTween;
	private TweenPosition inTween;

	/// <summary>
	/// Slide distance: this row leaves towards the negative value and is parked at the positive
	/// value afterwards.
	/// </summary>
	[SerializeField]private float m_objectiveTransPos;
	/// <summary>
	/// Duration in seconds of both slide tweens.
	/// </summary>
	[SerializeField]private float m_objectiveTransTime;

	#endregion

	//Data variables
	public ObjectPersistence.ObjectiveDataGroup m_objective;

	//Private variables
	private Color buttonColorCoins = new Color(236f/255f, 170f/255f, 13f/255f, 255f/255f);
	private Color buttonColorSeltaLor = new Color(0f/255f, 80f/255f, 182f/255f, 255f/255f);
	private Color coinTextOutline = new Color(146f/255f, 105f/255f, 8f/255f, 255f/255f);
	private Color buckTextOutline = new Color(0f/255f, 55f/255f, 117f/255f, 255f/255f);

	//Read only properties
	public string ObjectiveID {get { return m_objective.ID; } }

	//Setup Function
	//=============================================================================
	public void SetUp(ObjectPersistence.ObjectiveDataGroup objective)
	{
		m_objective = objective;

		//Setup the UI
		m_objectiveTitle.text 			= 	objective.Title.ToUpper();
		m_objectiveDescription.text 	= 	objective.DisplayDescription;
		
		string repSticker = Mathf.FloorToInt(m_objective.CurrentStep).ToString();
		// The bar fill is the step over the requirement, clamped to 0..1, so progress past the
		// requirement shows as a full bar. The sticker shows the step rounded down.
		m_objectiveRowFillBar.ShowInfo(string.Empty, m_objective.CurrentRequirementValue.ToString(), repSticker, Mathf.Clamp(m_objective.CurrentStep / m_objective.CurrentRequirementValue, 0, 1));

		UpdateRow();
	}

	//=============================================================================
	public void UpdateRow()
	{
		// A RewardType of 0 means coins; any other value is treated as SeltaLor.
		Currency.Type rewardType =  (m_objective.RewardType == 0) ? Currency.Type.Coins : Currency.Type.SeltaLor;
		m_rowRewardBacking.color = (rewardType == Currency.Type.Coins) ? buttonColorCoins : buttonColorSeltaLor;

		// Only the skip button that matches the reward currency is shown.
		m_skipButtonCoins.gameObject.SetActive(rewardType == Currency.Type.Coins);
		m_skipButtonBucks.gameObject.SetActive(rewardType == Currency.Type.SeltaLor);

		string repSticker = Mathf.FloorToInt(m_objective.CurrentStep).ToString();
		m_objectiveRowFillBar.ShowInfo(string.Empty, m_objective.CurrentRequirementValue.ToString(), repSticker, Mathf.Clamp(m_objective.CurrentStep / m_objective.CurrentRequirementValue, 0, 1));
		m_completeEarnings.text = m_objective.Reward.ToString();
		m_completeEarnings.effectColor 	= ((rewardType == Currency.Type.Coins) ? coinTextOutline : buckTextOutline);
		m_completeEarningsType.text		= (rewardType == Currency.Type.Coins) ? "[coin]" : "[buck]";
		m_typeIcon.spriteName = ArcadeObjectivesManager.ParseSpriteName(m_objective.SpriteName);

		// Only a ResetAfterGame value of exactly 1 shows the single-play icon.
		if(m_objective.ResetAfterGame == 1)
		{
			m_singlePlayIcon.gameObject.SetActive(true);
		}
		else
		{
			m_singlePlayIcon.gameObject.SetActive(false);
		}
	}

	public void SetRowActive(bool active)
	{
		m_objectiveRowFillBar.gameObject.SetActive(active);
		m_skipButtons.SetActive(active);
	}

	public void OnSkipClicked()
	{
		PurchasePopup popup = PopupFactory.CreateSkipObjectivePopup(m_objective);
		// The skip runs only on OK; any other result leaves currency and objective unchanged.
		StartCoroutine(popup.Run((result) => 
			{
				if (result == PopupResult.OK)
				{
					onSkipObjectiveCallback();
				}
			}));
	}

	public void onSkipObjectiveCallback()
	{
		// The cost comes from the skip-cost currency, which can differ from the reward currency,
		// and the user list is saved at once.
		var cost = m_objective.SkipCost;

		if (m_objective.SkipCostType == Currency.Type.Coins)
		{
			DatabaseManager.ActiveUser.Coins -= cost;
		}
		else
		{
			DatabaseManager.ActiveUser.SeltaLor -= cost;
		}
		
		DatabaseManager.UserDb.SaveList();

		Dictionary<string, string> flurryParams = new Dictionary<string, string>
		{
			{ FlurryEvents.ObjectiveName,		m_objective.DisplayDescription },
			{ FlurryEvents.ObjectiveStadium,	DatabaseManager.StadiumDB.GetStadiumNameFromID(m_objective.Stadium)},
			{ FlurryEvents.ObjectiveDifficulty, m_objective.Difficulty.ToString() },
			{ FlurryEvents.ObjectiveSequence, 	m_objective.Sequence.ToString() },
			{ FlurryEvents.ObjectiveMagnitude,  m_objective.CurrentRequirementValue.ToString() },
			{ FlurryEvents.ObjectiveRepValue,  	m_objective.RequirementValues.FindIndex(value => value == m_objective.CurrentRequirementValue.ToString()).ToString() },
			{ FlurryEvents.ObjectiveReward, 	m_objective.Reward.ToString() },
			{ FlurryEvents.ObjectiveRewardType, m_objective.RewardType.ToString() },
			{ FlurryEvents.ObjectiveSkipCost, 	m_objective.SkipCost.ToString() },
			{ FlurryEvents.ObjectiveSkipCostType, m_objective.SkipCostType.ToString() },
			{ FlurryEvents.ObjectivePercComp, 	((m_objective.CurrentStep / m_objective.CurrentRequirementValue) * 100f).ToString() + "%" }
		};

		//Log our skipped objective event in Flurry
		FlurryEvents.LogEvent(FlurryEvents.SkipObjective, flurryParams);

		if (DerbyNetwork.Instance.HasInternetConnection())
		{
			// Online, the network's own handler is subscribed before the update is sent; offline,
			// the spend is queued with OfflineTransactionManager instead.
			DerbyNetwork.Instance.UpdateUserTrackerHandler += DerbyNetwork.Instance.HandleUpdateUserTracker;
			DerbyNetwork.Instance.UpdateUserTrackerData();

		}
		else
		{
			OfflineTransactionManager.Instance.AddCurrencyTransaction(m_objective.SkipCostType, cost);
		}
		
		//Save old local position
		float localY = gameObject.transform.localPosition.y;
		float localX = gameObject.transform.localPosition.x;
		
		Vector3 outPosition = new Vector3(-m_objectiveTransPos, localY, 0);
		Vector3 inPosition = new Vector3(localX, localY, 0);
		
		// The skip is recorded against the next row's objective ID, difficulty and stadium, before
		// either row is reloaded.
		ArcadeObjectivesManager.SkipObjective(m_nextRow.m_objective.ID, m_nextRow.m_objective.Difficulty, m_nextRow.m_objective.Stadium);
		
		//Set next row up
		m_nextRow.SetUp(ArcadeObjectivesManager.GetActiveObjective(m_nextRow.m_objective.Difficulty, m_nextRow.m_objective.Stadium));
		// The next row is reloaded with the now-active objective, activated and slid to this row's
		// position.
		m_nextRow.gameObject.SetActive(true);
		
		inTween = TweenPosition.Begin(m_nextRow.gameObject, m_objectiveTransTime, inPosition);
		inTween.method = UITweener.Method.EaseOut;
		
		outTween = TweenPosition.Begin(gameObject, m_objectiveTransTime, outPosition);
		outTween.method = UITweener.Method.EaseOut;
		
		// This row is also reloaded while it slides out, so it holds current data when it is
		// parked.
		SetUp(ArcadeObjectivesManager.GetActiveObjective(m_objective.Difficulty, m_objective.Stadium));
		// One-shot, so parking happens once, after the slide-out finishes.
		EventDelegate.Add(outTween.onFinished, TweenInComplete, true);
	}
	
    //=============================================================================
	public void TweenInComplete()
	{
		// Hidden and moved to x = m_objectiveTransPos, keeping its y, ready to slide in later.
		gameObject.SetActive(false);
		
		Vector3 resetPosition = gameObject.transform.localPosition;
		resetPosition.x = m_objectiveTransPos;
		gameObject.transform.localPosition = resetPosition;
	}
}
