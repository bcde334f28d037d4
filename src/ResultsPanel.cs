/*
 * Runs the end-of-game results tally and turns its totals into a payout. StartResultTally runs
 * each ResultsRow coroutine in turn and then the bonus-balls row. Each row reports its reward back
 * through IncreaseEarnings or IncreaseSeltaLor, so the panel's coin and SeltaLor totals fill up as
 * the rows finish. The totals then roll up on their labels, and an active 2x or 3x coin boost
 * multiplies the coin total and rolls it up again. Each finished coin roll-up may open the
 * double-rewards offer. A successful rewarded video leads to AwardEarnings, which credits the
 * active user and either syncs online or queues offline transactions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CYVERA.Analytics;
using CYVERA.Network;
public class ResultsPanel : MonoBehaviour, IResultsPanel {

	[SerializeField]
	private int m_currentHRTotal;
	[SerializeField]
	private int m_currentHRStreak;
	[SerializeField]
	private int m_currentHRLength;
	[SerializeField]
	private int m_currentArcadeScore;
	[SerializeField]
	private int m_currentMLBuckHR;
	[SerializeField]
	private int m_currentTotalDistance;

	//END_PLAY
	[SerializeField]
	private int m_bestHRTotal;
	[SerializeField]
	private int m_bestHRStreak;
	[SerializeField]
	private int m_bestHRLength;
	[SerializeField]
	private int m_bestArcadeScore;
	[SerializeField]
	private int m_bestTotalDistance;

	[SerializeField]
	private int m_earningsTotalCoins;
	[SerializeField]
	private int m_earningsTotalSeltaLor;
	[SerializeField]
	private int m_currentEarnings;
	[SerializeField]
	private float m_animationDelay;

	[SerializeField]
	private ResultsRow[] m_resultRows;
	[SerializeField]
	private ResultsRowBonusBalls m_resultBonusBalls;
	[SerializeField]
	private DistanceRow m_distanceRow;

	[SerializeField]
	private UILabel m_earningsCoinsLabel;
	[SerializeField]
	private UILabel m_earningsBucksLabel;
	[SerializeField]
	private UIScrollView m_scrollView;
	[SerializeField]
	private  GameObject m_earningsRow;
	[SerializeField]
	private  UISprite m_totalBar;
	[SerializeField]
	private  UISprite m_boostIcon;

	[SerializeField]
	private UIButton m_doubleRewardsButton;

	bool m_awardExp = false;
	/// <summary>
	/// Set when the player accepts the offer while a video is available; RollUpEarningsComplete
	/// checks it so the offer is not reopened after that.
	/// </summary>
	bool m_doubleRewardsUsed;

	private float m_objectiveTransTime = 0.30f;

	/// <summary>
	/// Called by the rows from their roll-up completion callbacks; StartResultTally zeroes the
	/// total first, so it holds only the current tally.
	/// </summary>
	public void IncreaseEarnings(int earnings) {
		m_earningsTotalCoins += earnings;
	}

	public void IncreaseSeltaLor(int earnings) {
		m_earningsTotalSeltaLor += earnings;
	}

	public void SetLevelUpReward(int reward) {
		m_distanceRow.SetLevelUpReward(reward);
	}

	public ResultsRow[] GetResultRows() {
		return m_resultRows;
	}

	//========================================================================================
	// NEW FUNCTIONS

	public IEnumerator StartResultTally(Action callback) {
		// Both totals must start at zero because every row adds to them as it finishes; without
		// this, a second tally would add onto the previous amounts.
		m_earningsTotalCoins = 0;
		m_earningsTotalSeltaLor = 0;

		// Rows run strictly one after another, and each coroutine waits for its own completion
		// callback, so both totals are final once the bonus-balls row returns.
		foreach (ResultsRow result in m_resultRows)
			yield return StartCoroutine(result.StartRowUpdate());

		yield return StartCoroutine(m_resultBonusBalls.StartRowUpdate());

		yield return new WaitForSeconds(0.5f);
		// Both labels start from zero and animate over 0.5 s at the same time.
		RollUpEarnings(0, m_earningsTotalCoins);
		RollUpSeltaLor(0, m_earningsTotalSeltaLor);

		yield return new WaitForSeconds(0.6f);

		// The button is hidden first, so it stays hidden when nothing at all was earned.
		Utilities.FadeOutImmediately(m_doubleRewardsButton.gameObject);
		
		if (m_earningsTotalCoins > 0 || m_earningsTotalSeltaLor > 0) {
			m_doubleRewardsButton.gameObject.SetActive(true);
			Utilities.FadeIn(m_doubleRewardsButton.gameObject);
		}

		// The first matching boost flag is cleared as it is applied, so a boost affects one tally,
		// and 2x wins if both are set; with zero coins the flags stay set.
		if (DatabaseManager.ActiveUser.WasUsing2TimesCoins || DatabaseManager.ActiveUser.WasUsing3TimesCoins) {
			if (m_earningsTotalCoins > 0) {
				// The unboosted total is kept so the second roll-up animates from it to the
				// boosted total, for example 150 to 300 with 2x.
				int coinEarnedPrev = m_earningsTotalCoins;

				if (DatabaseManager.ActiveUser.WasUsing2TimesCoins) {
					DatabaseManager.ActiveUser.WasUsing2TimesCoins = false;
					m_earningsTotalCoins *= 2;
					m_boostIcon.spriteName = "x2Coins_Rewards";
				} else if (DatabaseManager.ActiveUser.WasUsing3TimesCoins) {
					DatabaseManager.ActiveUser.WasUsing3TimesCoins = false;
					m_earningsTotalCoins *= 3;
					m_boostIcon.spriteName = "x3Coins_Rewards";
				}

				m_boostIcon.MakePixelPerfect();

				// This counts the digits of the boosted total, which is positive here: 300 gives
				// Log10 of 2.48, plus 1 is 3.48, floored to 3. The bar then widens by 11 * (3 - 1)
				// = 22 pixels.
				int digits = Mathf.FloorToInt(Mathf.Log10(m_earningsTotalCoins) + 1);
				TweenWidth.Begin(m_totalBar, 0.3f, m_totalBar.width + (11 * (digits - 1)));

				yield return new WaitForSeconds(0.3f);

				m_boostIcon.alpha = 0.0f;
				m_boostIcon.gameObject.SetActive(true);
				TweenAlpha.Begin(m_boostIcon.gameObject, 0.3f, 1);

				yield return new WaitForSeconds(0.5f);
				RollUpEarnings(coinEarnedPrev, m_earningsTotalCoins);
				yield return new WaitForSeconds(0.6f);
			}
			
		}

		// The callback runs only after every animation step above, whether or not a boost was
		// applied.
		callback();
	}

	//=========================================================================
	// COINS
	private void RollUpEarnings(int from, int to) {
		// The label shows a zero amount until the roll-up's first update arrives.
		m_earningsCoinsLabel.text = Currency.ToString(Currency.Type.Coins, 0, "0E0E0E");

		UIRollUpLabel rollUpLabel = UIRollUpLabel.Begin(m_earningsCoinsLabel.gameObject, from, to, 0.5f, iTween.EaseType.easeOutCubic);
		// Every coin roll-up ends in the offer check, including the second one after a boost.
		rollUpLabel.onComplete = RollUpEarningsComplete;
		rollUpLabel.onUpdate = RollUpEarningsUpdate;
	}

	private void RollUpEarningsUpdate(System.Object value) {
		m_earningsCoinsLabel.text = Currency.ToString(Currency.Type.Coins, (int)value, "0E0E0E");
	}

	/// <summary>
	/// Random.Range(0, 100) returns 0 to 99, so an OfferRate of 30 opens the popup about 30% of the
	/// time. Players with fewer than two games played pass this check regardless. The offer also
	/// needs some earnings and must not already be used.
	/// </summary>
	private void RollUpEarningsComplete() {
		int randOfferRate = UnityEngine.Random.Range(0, 100);
		int offerRate = DatabaseManager.TunableDB.TunableData.DoubleOffer.OfferRate;

		int totalGames = (int)DatabaseManager.ActiveUser.GetCareerStat(StatsTracker.eStatType.GamesPlayed, false);

		bool enableDoubleRewardOffer = (randOfferRate < offerRate || totalGames < 2) && (m_earningsTotalCoins > 0 || m_earningsTotalSeltaLor > 0) && !m_doubleRewardsUsed;
		if (enableDoubleRewardOffer)
			DoubleRewardsClicked();
	}

	/// <summary>
	/// Waits 1.5 s after the video, then shows a confirmation. Any button result awards the
	/// earnings, requests a tracker update and closes the popup.
	/// </summary>
	private IEnumerator GiveReward() {
		yield return new WaitForSeconds(1.5f);
		var modal = PopupFactory.CreateModalPopup(Localization.instance.Get("$DoubleRewards_Confirmation"), "Nice!", new Vector2(200, 200), PopupButtons.OK);

		modal.GetResult(result => {
			AwardEarnings();
			DerbyNetwork.Instance.UpdateUserTrackerData();
			modal.Close();
		});
	}

	/// <summary>
	/// The viewed entry is always sent; the chosen option is added only for Yes or Later, and any
	/// other result tracks just the view. Tracking happens after the popup closes.
	/// </summary>
	public void DoubleRewardsClicked() {
		var popup = PopupFactory.CreateDoubleRewardsPopup();
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add(EventNames.DoubleRewards_PopupViewed, EventNames.DoubleRewards_PopupViewed);

		popup.GetResult(result => {
			if (result == PopupResult.Yes) {
				DatabaseManager.UserDb.SaveList();

				parameters.Add(EventNames.DoubleRewardsOption, EventNames.DoubleRewards_Yes);
				if (AdManager.IsRewardedVideoAvailable()) {
					// The offer is marked used and the button hidden only when a video can
					// actually play; without one, the no-ads popup shows and the offer remains
					// available.
					m_doubleRewardsUsed = true;
					m_doubleRewardsButton.gameObject.SetActive(false);
					AdManager.ShowRewardVideo(RewardVideoCallback);
				}
				else
					AdManager.DisplayNoAdsAvailablePopup();
			}
			else if (result == PopupResult.Later) {
				parameters.Add(EventNames.DoubleRewardsOption, EventNames.DoubleRewards_NoThanks);
			}

			popup.Close();
			AnalyticsManager.Track(EventNames.DoubleRewards, parameters);
		});
	}

	/// <summary>
	/// Success continues to GiveReward; a failed video shows the no-ads popup instead.
	/// </summary>
	private void RewardVideoCallback(bool success) {
		if (success)
			StartCoroutine(GiveReward());
		else
			AdManager.DisplayNoAdsAvailablePopup();
	}

	//=========================================================================
	// SELTALOR
	private void RollUpSeltaLor(int from, int to) {
		// Mirrors the coin roll-up, but its completion handler is empty, so only the coin roll-up
		// can trigger the double-rewards offer.
		m_earningsBucksLabel.text = Currency.ToString(Currency.Type.SeltaLor, 0, "0E0E0E");

		UIRollUpLabel rollUpLabel = UIRollUpLabel.Begin(m_earningsBucksLabel.gameObject, from, to, 0.5f, iTween.EaseType.easeOutCubic);
		rollUpLabel.onComplete = RollUpSeltaLorComplete;
		rollUpLabel.onUpdate = RollUpSeltaLorUpdate;
	}

	private void RollUpSeltaLorUpdate(System.Object value) {
		m_earningsBucksLabel.text = Currency.ToString(Currency.Type.SeltaLor, (int)value, "0E0E0E");
	}

	private void RollUpSeltaLorComplete() {
	}

	/// <summary>
	/// Credits both totals to the active user and saves. When online it subscribes the tracker
	/// handler and requests an update; when offline it records each total as a pending transaction.
	/// </summary>
	public void AwardEarnings() {
		DatabaseManager.ActiveUser.SeltaLor += m_earningsTotalSeltaLor;
		DatabaseManager.ActiveUser.Coins += m_earningsTotalCoins;
		DatabaseManager.UserDb.SaveList();

		if (DerbyNetwork.Instance.HasInternetConnection()) {
			DerbyNetwork.Instance.UpdateUserTrackerHandler += DerbyNetwork.Instance.HandleUpdateUserTracker;
			DerbyNetwork.Instance.UpdateUserTrackerData();
		} else {
			OfflineTransactionManager.Instance.AddBuckTransaction(m_earningsTotalSeltaLor);
			OfflineTransactionManager.Instance.AddCoinTransaction(m_earningsTotalCoins);
		}
	}

	/// <summary>
	/// Uses the scroll view's UICenterOnChild to bring this panel to the center.
	/// </summary>
	public void CenterOn() {
		m_scrollView.GetComponent<UICenterOnChild>().CenterOn(this.transform);
	}

}
