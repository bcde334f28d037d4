/*
 * Shows one stat row on the results screen. StartRowUpdate reads the stat, works out its reward
 * from tunable data and checks for a new record. It then animates the value label, a progress bar
 * measured against the stored best, and the reward label. When the value roll-up completes, the
 * reward goes to the panel found in Awake, as coins or SeltaLor depending on the row's reward
 * type. Completion also sets barFillComplete, which the coroutine polls before returning.
 */
using System;
using System.Collections;
using UnityEngine;

public class ResultsRow : MonoBehaviour {

	[SerializeField]
	private GameObject m_resultsPanelObject;

	[SerializeField]
	private UILabel m_titleLabel;
	[SerializeField]
	private UILabel m_currentResultLabel;
	[SerializeField]
	private UILabel m_resultRewardLabel;

	[SerializeField]
	private LevelBar m_resultProgressBar;

	[SerializeField]
	private UILabel m_bestResultLabel;
	[SerializeField]
	private GameObject m_newBestResultTag;

	[SerializeField]
	private bool m_applyReward;
	[SerializeField]
	private float m_animationDelay;

	[SerializeField]
	private int m_rewardEarnings;
	[SerializeField]
	private bool m_updateFinished = false;

	/// <summary>
	/// Resolved in Awake from m_resultsPanelObject; every reward this row reports goes here.
	/// </summary>
	private IResultsPanel m_resultsPanel;

	[SerializeField]
	private int m_currentResultValue;

	[SerializeField]
	private int m_currentBestValue;

	[SerializeField]
	private UISprite m_placeRewardBacking;

	[SerializeField]
	private UISprite m_placeRewardIcon;

	private float m_fillAmount;

	/// <summary>
	/// Set by Init; decides both how SetInfo computes the reward and which panel total receives it.
	/// </summary>
	private Currency.Type m_rewardType;

	[SerializeField]
	StatsTracker.eStatType m_statType;
	/// <summary>
	/// Polled by StartRowUpdate and set by RollUpResultComplete; it is cleared again at the start
	/// of each update.
	/// </summary>
	bool barFillComplete = false;

	private void Awake() {
		m_resultsPanel = (IResultsPanel)m_resultsPanelObject.GetComponent(typeof(IResultsPanel));
	}

	/// <summary>
	/// Call this before StartRowUpdate so the reward type is right; it also blanks the labels and
	/// hides the new-best tag.
	/// </summary>
	public void Init(int bestResult, Currency.Type rewardType) {
		m_rewardType = rewardType;

		if(m_bestResultLabel != null)
			m_bestResultLabel.text = String.Empty;
		m_currentBestValue = bestResult;

		m_currentResultLabel.text = "---";

		m_newBestResultTag.gameObject.SetActive(false);
		m_newBest = false;
	}

	/// <summary>
	/// Empties the progress bar and shows the stored record with a zero result and zero reward.
	/// </summary>
	public void ResetInfo() {
		barFillComplete = false;
		m_fillAmount = 0;

		if(m_resultProgressBar != null)
			m_resultProgressBar.SetFillPercentage(m_fillAmount, false);

		bool isAuthentic = GameMode.GetGameMode() == eGameMode.Authentic;
		bool isSinglePlayer = GameMode.GetPlayMode() == ePlayMode.SinglePlayer;
		int bestResult = (int)DatabaseManager.ActiveUser.GetRecord(m_statType, isAuthentic, isSinglePlayer);
		SetInfo(0, 0, bestResult);
	}

	public void SetInfo(int currentResult, int resultReward, int bestResult) {
		m_currentResultValue = currentResult;

		m_resultRewardLabel.text = String.Empty;

		if(m_bestResultLabel != null)
			m_bestResultLabel.text = bestResult.ToString();
		m_currentBestValue = bestResult;

		// Placed rows recolour their backing and icon to match the reward currency.
		if (m_statType == StatsTracker.eStatType.Placed) {
			if (m_placeRewardBacking != null) { 
				Utilities.UpdateSpriteColor(m_placeRewardBacking, m_rewardType);
				m_resultRewardLabel.effectColor = m_rewardType == Currency.Type.Coins ? Utilities.brownOutline : Utilities.blueOutline;
			}

			if (m_placeRewardIcon != null)
				m_placeRewardIcon.spriteName = m_rewardType == Currency.Type.Coins ? "Coin_Icon_5.5pt" : "MLBuck_Icon";
		}
		
		// SeltaLor rewards go through the user's CalculateSeltaLorToAward, while coin rewards are
		// used as given.
		if(m_rewardType == Currency.Type.SeltaLor)
			m_rewardEarnings = DatabaseManager.ActiveUser.CalculateSeltaLorToAward(resultReward);
		else
			m_rewardEarnings = resultReward;

		m_newBestResultTag.gameObject.SetActive(false);
	}

	/// <summary>
	/// CalculateReward must run before SetInfo and RollUpResult, because it sets m_newBest, which
	/// decides whether the new-best tag is shown.
	/// </summary>
	public IEnumerator StartRowUpdate() {
		barFillComplete = false;

		bool isAuthentic = GameMode.GetGameMode() == eGameMode.Authentic;
		bool isSinglePlayer = GameMode.GetPlayMode() == ePlayMode.SinglePlayer;
		int resultReward = CalculateReward(m_statType);
		int bestResult = (int)DatabaseManager.ActiveUser.GetRecord(m_statType, isAuthentic, isSinglePlayer);

		SetInfo((int)StatsTracker.Instance.GetStat(m_statType), resultReward, bestResult);

		RollUpResult();

		while(!barFillComplete)
			yield return null;

		yield return new WaitForSeconds(0.2f);
		yield return true;
	}

	/// <summary>
	/// Returns 1 -&gt; st, 2 -&gt; nd, 3 -&gt; rd; any other value, including 0, gets th.
	/// </summary>
	private String GetPlaceSuffix() {
		switch(m_currentResultValue) {
			case 1: return "st";
			case 2: return "nd";
			case 3: return "rd";
			default: return "th";
		}
	}

	private void RollUpResult() {
		// The total-distance row also animates the player level bar over 2 s.
		if (m_statType == StatsTracker.eStatType.TotalDistance)
			CurrencyBar.Instance.UpdatePlayerLevelBar((int)StatsTracker.Instance.GetStat(m_statType), 2f);

		// Placed rows skip the animation and complete at once, so their reward is reported
		// immediately.
		if (m_statType == StatsTracker.eStatType.Placed) {
			m_currentResultLabel.text = String.Format("{0}{1}", m_currentResultValue, GetPlaceSuffix());
			RollUpResultComplete();
		} else {
			// The bar shows the result as a fraction of the best, for example 12 of 20 gives 0.6.
			// A result above the best is clamped to a full bar.
			m_fillAmount = Mathf.Clamp(m_currentResultValue / (float)m_currentBestValue, 0, 1);
			UIRollUpLabel rollUpLabel = UIRollUpLabel.Begin(m_currentResultLabel.gameObject, 0, m_currentResultValue, m_animationDelay, iTween.EaseType.easeOutCubic);
			rollUpLabel.onUpdate = RollUpResultUpdate;
			rollUpLabel.onComplete = RollUpResultComplete;

			// iTween calls RollUpFillUpdate by name each step, over the same duration as the
			// label.
			iTween.ValueTo(gameObject, iTween.Hash("from", (float)0, "to", m_fillAmount, "time", m_animationDelay, "onupdate", "RollUpFillUpdate", "onupdatetargetFloat", gameObject));
		}

		// The reward label animates on its own with no completion handler; the reward is reported
		// from the value roll-up instead.
		UIRollUpLabel rewardRollUp = UIRollUpLabel.Begin(m_resultRewardLabel.gameObject, 0, m_rewardEarnings, m_animationDelay, iTween.EaseType.easeOutCubic);
		rewardRollUp.onUpdate = RollUpEarningsUpdate;


		if(m_resultProgressBar != null) {
			// The fill sound plays only when a bar exists and has something to fill;
			// RollUpResultComplete stops it.
			if (m_fillAmount != 0)
				AudioController.Play("UI_BarFill");
		}

		if (m_newBest)
			m_newBestResultTag.gameObject.SetActive(true);
	}

	private void RollUpFillUpdate(float value) {
		m_resultProgressBar.SetFillPercentage(value, false);
	}

	private void RollUpResultUpdate(System.Object value) {
		m_currentResultLabel.text = ((int)value).ToString();
	}

	private void RollUpEarningsUpdate(System.Object value) {
		m_resultRewardLabel.text = value.ToString();
	}

	/// <summary>
	/// Reports this row's reward once per update, then releases the waiting coroutine.
	/// </summary>
	private void RollUpResultComplete() {
		if (m_rewardType == Currency.Type.Coins)
			m_resultsPanel.IncreaseEarnings(m_rewardEarnings);
		else
			m_resultsPanel.IncreaseSeltaLor(m_rewardEarnings);

		barFillComplete = true;
		
		if(AudioController.IsPlaying("UI_BarFill"))
			AudioController.Stop("UI_BarFill");
	}


	bool m_newBest = false;

	/// <summary>
	/// Placed rows look up the place in the multiplayer or single-player reward list; a missing
	/// place gives 0. MLBuckBalls uses the recorded earnings stat. Every other stat uses round(stat
	/// / Per * Multiplier), for example 23 with Per 10 and Multiplier 3 gives 6.9, rounded to 7;
	/// with no multiplier entry the reward is 0.
	/// </summary>
	private int CalculateReward(StatsTracker.eStatType statType) {
		int statCount = (int)StatsTracker.Instance.GetStat(statType);
		int reward = 0;

		bool isAuthentic = GameMode.GetGameMode() == eGameMode.Authentic;
		bool isSinglePlayer = GameMode.GetPlayMode() == ePlayMode.SinglePlayer;
		// A side effect: this sets m_newBest for RollUpResult.
		m_newBest = DatabaseManager.ActiveUser.VerifyNewRecord(statType, isAuthentic, isSinglePlayer, statCount, TimeUtil.Now());

		if (statType == StatsTracker.eStatType.Placed) {
			ObjectPersistence.TunableReward tunableReward = null;
			if (GameMode.GetPlayMode() == ePlayMode.MultiPlayer)
				tunableReward = DatabaseManager.TunableDB.TunableData.DerbyMP.Rewards.Find(x => x.Value == statCount);
			else
				tunableReward = DatabaseManager.TunableDB.TunableData.DerbySPRewards.Find(x => x.Value == statCount);

			if (tunableReward != null)
				reward = tunableReward.Amount;
		} else if (statType == StatsTracker.eStatType.MLBuckBalls) {
			reward = (int)StatsTracker.Instance.GetStat(StatsTracker.eStatType.MLBuckBallEarnings);
		} else {
			ObjectPersistence.TunableMultipler tunableMultip = DatabaseManager.TunableDB.TunableData.Multipliers.Find(x => x.StatType == statType);
			if (tunableMultip != null) {
				reward = Mathf.RoundToInt((statCount / (float)tunableMultip.Per) * tunableMultip.Multiplier);
			}
		}

		return reward;
	}


}
