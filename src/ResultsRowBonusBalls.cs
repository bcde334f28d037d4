/*
 * Shows the bonus-ball row: how many gold and buck balls were hit and what each kind earned. Start
 * zeroes the labels and reads the four stats once. StartRowUpdate shows both containers and starts
 * four roll-ups with the same duration. When the buck-ball hit count finishes, both earnings go to
 * the panel and the waiting coroutine is released.
 */
using System;
using System.Collections;
using UnityEngine;

public class ResultsRowBonusBalls : MonoBehaviour {

	[SerializeField]
	private GameObject m_resultsPanelObject;

	[SerializeField]
	private GameObject m_coinsContainer;
	[SerializeField]
	private GameObject m_seltalorContainer;

	[SerializeField]
	private UILabel m_hitsGoldLabel;
	[SerializeField]
	private UILabel m_hitsMLBuckLabel;
	[SerializeField]
	private UILabel m_rewardCoinsLabel;
	[SerializeField]
	private UILabel m_rewardSeltaLorLabel;
	[SerializeField]
	private float m_animationTime;

	private IResultsPanel m_resultsPanel;

	private int m_hitsGold;
	private int m_hitsMLBuck;
	private int m_rewardCoins;
	private int m_rewardSeltaLor;

	/// <summary>
	/// Set by RollUpResultComplete and polled by StartRowUpdate.
	/// </summary>
	private bool m_rollUpComplete;

	private void Awake() {
		m_resultsPanel = (IResultsPanel)m_resultsPanelObject.GetComponent(typeof(IResultsPanel));
	}

	/// <summary>
	/// The containers stay hidden and the labels read zero until the row update starts.
	/// </summary>
	private void Start() {
		m_hitsGoldLabel.text = "0";
		m_hitsMLBuckLabel.text = "0";
		m_rewardCoinsLabel.text = "0";
		m_rewardSeltaLorLabel.text = "0";

		m_coinsContainer.SetActive(false);
		m_seltalorContainer.SetActive(false);

		// The stats are read once here, so later stat changes do not appear in this row.
		SetValues();
	}

	private void SetValues() {
		m_hitsGold = (int)StatsTracker.Instance.GetStat(StatsTracker.eStatType.GoldBalls);
		m_hitsMLBuck = (int)StatsTracker.Instance.GetStat(StatsTracker.eStatType.MLBuckBalls);
		m_rewardCoins = (int)StatsTracker.Instance.GetStat(StatsTracker.eStatType.GoldBallEarnings);
		m_rewardSeltaLor = (int)StatsTracker.Instance.GetStat(StatsTracker.eStatType.MLBuckBallEarnings);
	}

	/// <summary>
	/// Waits for the completion callback, then pauses 0.2 s before the panel moves on.
	/// </summary>
	public IEnumerator StartRowUpdate() {
		RollUpResult();

		while(!m_rollUpComplete)
			yield return null;

		yield return new WaitForSeconds(0.2f);
		yield break;
	}

	private void RollUpResult() {
		m_coinsContainer.SetActive(true);
		m_seltalorContainer.SetActive(true);

		// The gold-hits roll-up has no callbacks; it only animates its label.
		UIRollUpLabel.Begin(m_hitsGoldLabel.gameObject, 0, m_hitsGold, m_animationTime, iTween.EaseType.easeOutCubic);

		UIRollUpLabel rewardRollUp = UIRollUpLabel.Begin(m_rewardCoinsLabel.gameObject, 0, m_rewardCoins, m_animationTime, iTween.EaseType.easeOutCubic);
		rewardRollUp.onUpdate = RollUpCoinsUpdate;

		UIRollUpLabel rollUpLabel = UIRollUpLabel.Begin(m_hitsMLBuckLabel.gameObject, 0, m_hitsMLBuck, m_animationTime, iTween.EaseType.easeOutCubic);
		// Only this roll-up has a completion handler, and that single callback reports both coin
		// and SeltaLor earnings.
		rollUpLabel.onComplete = RollUpResultComplete;

		
		rewardRollUp = UIRollUpLabel.Begin(m_rewardSeltaLorLabel.gameObject, 0, m_rewardSeltaLor, m_animationTime, iTween.EaseType.easeOutCubic);
		rewardRollUp.onUpdate = RollUpSeltaLorUpdate;
	}

	private void RollUpCoinsUpdate(System.Object value) {
		m_rewardCoinsLabel.text = value.ToString();
	}

	private void RollUpSeltaLorUpdate(System.Object value) {
		m_rewardSeltaLorLabel.text = value.ToString();
	}

	/// <summary>
	/// Both amounts are added to the panel totals together, even when one of them is zero.
	/// </summary>
	private void RollUpResultComplete() {
		m_resultsPanel.IncreaseEarnings(m_rewardCoins);
		m_resultsPanel.IncreaseSeltaLor(m_rewardSeltaLor);

		m_rollUpComplete = true;
	}

}
