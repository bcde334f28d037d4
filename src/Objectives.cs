/*
 * Drives the objectives screen. It fills the series reward slot, the daily objective slots and the
 * series objective slots from ObjectivesManager.Instance, and it handles the slots' collect and
 * skip events. OnAwake subscribes to each slot's events and OnShow builds the screen. OnUpdate
 * runs every frame: it replaces expired daily objectives, refills skips and keeps both countdown
 * clocks and the skip label current. BuildObjectivesScreen and OnUpdate share the skipAvailable
 * field so that a newly earned skip can be noticed and passed to the series slots. Skipping a
 * series objective needs a confirmation popup and a successful reward video before the manager
 * spends the skip and supplies a replacement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using ObjectPersistence;
using System.Linq;


public class Objectives : ScreenBase
{
	[SerializeField]
	private SeriesRewardSlot seriesRewardSlot;
	[SerializeField]
	private DailyObjectiveSlot[] dailySlots;
	[SerializeField]
	private CircleClock dailyResetClock;
	[SerializeField]
	private DailyObjectiveProgress dailyObjectivesProgress;
	[SerializeField]
	private SeriesObjectiveSlot[] seriesSlots;
	[SerializeField]
	private CircleClock nextSkipClock;
	[SerializeField]
	private UILabel skipsRemainingText;

	private bool skipAvailable; //Used to detect when a skip has become available

	/// <summary>
	/// Shown on the skip clock when skips are full, so the clock reads no time remaining.
	/// </summary>
	private static TimeSpan ZERO_TS = TimeSpan.FromSeconds(0);

	public override void OnAwake()
	{
		base.OnAwake();

		foreach(DailyObjectiveSlot dailySlot in dailySlots)
		{
			dailySlot.OnCollectClick += HandleDailyCollectClick;
		}

		foreach(SeriesObjectiveSlot seriesSlot in seriesSlots)
		{
			seriesSlot.OnCollectClick += HandleSeriesCollectClick;
			seriesSlot.OnSkipClick += HandleSeriesSkipClick;
		}
	}

	protected override void OnShow()
	{
		base.OnShow();

		//In all other screens we show this after the transition in, but doing so on this ones causes
		//the top panel of the Objectives screen to not size itself properly
		BuildObjectivesScreen();

		PlayerModelOverlay.Hide();
	}

	public override void TransitionIn()
	{
		base.TransitionIn();
	}

	public override void TransitionInComplete()
	{
		base.TransitionInComplete();

		//HACK:
		//There seems to be a draw order issue that comes up on one device and not on others.
		//There's no way from the app code to determine which version of the card library will be loaded first
		//and determine which skin and card textures will win the draw order so we'll just perform rudimentary
		//force updates on the widgets we know will encounter this
		var topPanel = GetComponentInChildren<UIPanel>(true);
		UIScrollView scrollView = GetComponentInChildren<UIScrollView>(true);
		if(scrollView != null)
			scrollView.ResetPosition();

		if(topPanel != null)
			topPanel.RebuildAllDrawCalls();

		// Runs each time the transition finishes until ObjectiveTutorialComplete has stored 1
		// under the PlayerPrefs key.
		if(ShouldShowObjectiveTutorial())
			ShowObjectiveTutorial();
	}

	public override void TransitionOut()
	{
		base.TransitionOut();
	}

	public override void TransitionOutComplete()
	{
		base.TransitionOutComplete();
	}

	public override void OnBack()
	{
		ScreenManager.ShowScreen(
			"MainMenu",
			false
		);
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();

		// When the daily set has expired, the manager is asked for a new set and the slots are
		// refilled in the same frame. That refill also resets the daily clock and the progress
		// display.
		if(ObjectivesManager.Instance.DailyObjectivesExpired())
		{
			ObjectivesManager.Instance.UpdateDailyObjectives();
			ShowDailyObjectives();
		}

		//Update clocks
		dailyResetClock.SetTimeRemaining(ObjectivesManager.Instance.DailyObjectiveTimeLength, ObjectivesManager.Instance.DailyObjectiveTimeRemaining());

		// This snapshot is taken before UpdateSkips so the code below can tell whether refilling a
		// skip this frame turned availability from false to true. Slots are refreshed only on that
		// change, not every frame.
		skipAvailable = ObjectivesManager.Instance.SkipAvailable();
		// Refills are computed only while below the maximum; at the maximum only the snapshot is
		// kept current.
		if(!ObjectivesManager.Instance.SkipsAtMax())
		{
			ObjectivesManager.Instance.UpdateSkips();
			//Update all slots to instantly refresh skip if a skip has become available
			if(!skipAvailable && ObjectivesManager.Instance.SkipAvailable())
			{
				foreach(SeriesObjectiveSlot seriesSlot in seriesSlots)
				{
					seriesSlot.Refresh();
				}
			}
		}

		UpdateSkips();
	}

	/// <summary>
	/// skipAvailable is sampled last so that OnUpdate compares against the same state the series
	/// slots were just drawn with.
	/// </summary>
	private void BuildObjectivesScreen()
	{
		ShowSeriesReward();
		ShowDailyObjectives();
		ShowSeriesObjectives();

		skipAvailable = ObjectivesManager.Instance.SkipAvailable();
	}

	private void ShowSeriesReward()
	{
		SeriesReward activeSeriesReward = ObjectivesManager.Instance.GetActiveSeriesReward();
		seriesRewardSlot.SetSeriesRewardData(activeSeriesReward);
	}

	private void ShowDailyObjectives()
	{
		List<UserObjectiveProgress> dailyObjectives = ObjectivesManager.Instance.GetActiveDailyObjectives();
		// Objectives beyond the number of slots are ignored. Slots beyond the number of objectives
		// keep whatever they showed before.
		for(int i = 0; i < dailyObjectives.Count; i++)
		{
			if(i < dailySlots.Length)
			{
				dailySlots[i].ShowObjective(dailyObjectives[i]);
			}
		}

		dailyResetClock.SetTimeRemaining(ObjectivesManager.Instance.DailyObjectiveTimeLength, ObjectivesManager.Instance.DailyObjectiveTimeRemaining());
		dailyObjectivesProgress.ShowProgress();
	}

	private void ShowSeriesObjectives()
	{
		List<UserObjectiveProgress> seriesObjectives = ObjectivesManager.Instance.GetActiveSeriesObjectives();
		// Expects at least three active series objectives and three series slots, since each index
		// is used directly.
		seriesSlots[0].ShowObjective(seriesObjectives[0]);
		seriesSlots[1].ShowObjective(seriesObjectives[1]);
		seriesSlots[2].ShowObjective(seriesObjectives[2]);
	}

	/// <summary>
	/// When skips are full the clock shows zero; otherwise it shows TimeToNextSkip out of the full
	/// SkipWaitTime. The label is rewritten with the current count either way.
	/// </summary>
	private void UpdateSkips()
	{
		if(ObjectivesManager.Instance.SeriesSkipsRemaining == ObjectivesManager.Instance.MaxSeriesSkips)
		{
			nextSkipClock.SetTimeRemaining(ZERO_TS);
		}
		else
		{
			nextSkipClock.SetTimeRemaining(ObjectivesManager.Instance.SkipWaitTime, ObjectivesManager.Instance.TimeToNextSkip);
		}

		skipsRemainingText.text = string.Format("Skips Remaining: {0}", ObjectivesManager.Instance.SeriesSkipsRemaining);
	}

	private bool ShouldShowObjectiveTutorial()
	{
		// Any value other than 1 means the tutorial still needs showing, including the default 0
		// when the key is absent.
		return (PlayerPrefs.GetInt("ObjectivesTutorialComplete", 0) != 1);
	}

	private void ShowObjectiveTutorial()
	{
		// With no messages the method returns without setting the completion flag, so the check
		// runs again on the next transition.
		if(ObjectivesManager.Instance.ObjectiveTutorialMessages == null ||
			ObjectivesManager.Instance.ObjectiveTutorialMessages.Count == 0)
			return;
		
		var messageQueue = new Queue<string[]>(ObjectivesManager.Instance.ObjectiveTutorialMessages);
		string[] currentMessage = null;
		Action messageCompleteDelegate = null;
		// The delegate is declared before it is assigned so it can pass itself as each popup's
		// completion callback, and each entry supplies its first two strings to the popup. Example
		// with two entries: the first call shows entry one, its callback shows entry two, and that
		// callback finds the queue empty and sets the flag.
		messageCompleteDelegate = delegate() {
			if(messageQueue.Count > 0)
			{
				currentMessage = messageQueue.Dequeue();
				PopupFactory.CreateOnboardingPopup(currentMessage[0], currentMessage[1], messageCompleteDelegate);
			}
			else
			{
				ObjectiveTutorialComplete();
			}
		};

		//start with the first popup
		messageCompleteDelegate();
	}

	private void ObjectiveTutorialComplete()
	{
		PlayerPrefs.SetInt("ObjectivesTutorialComplete", 1);
	}

	private void HandleDailyCollectClick(UserObjectiveProgress dailyObj)
	{
		if(ObjectivesManager.Instance.TryCollectDailyObjective(dailyObj))
		{
			// The slot is found by comparing each slot's m_objective with the clicked objective.
			// If none matches, the collection still counts but nothing animates.
			DailyObjectiveSlot collectedSlot = dailySlots.FirstOrDefault(slot => slot.m_objective == dailyObj);
			if(collectedSlot != null)
			{
				collectedSlot.CollectAnimation(() => {
					dailyObjectivesProgress.UpdateProgress();
				});
			}
		}
	}

	private void HandleSeriesCollectClick(SeriesObjectiveSlot slot)
	{
		// A non-null result means the collection succeeded and is the replacement objective. The
		// slot animates the swap and updates the series reward display partway through.
		UserObjectiveProgress newObjective = ObjectivesManager.Instance.TryCollectSeriesObjective(slot.m_objective);
		if(newObjective != null)
		{
			slot.CollectAnimation(newObjective, () => {
				seriesRewardSlot.UpdateRewardData(ObjectivesManager.Instance.GetActiveSeriesReward());
			});
		}
	}

	private void HandleSeriesSkipClick(SeriesObjectiveSlot slot)
	{
		// Without an available skip, only a popup with the remaining wait is shown and nothing is
		// spent.
		if(!ObjectivesManager.Instance.SkipAvailable())
		{
			string timeMessage = string.Format(
				"Your next objective skip will become available in {0}",
				CircleClock.FormatTime(ObjectivesManager.Instance.TimeToNextSkip)
			);

			var timeAlert = PopupFactory.CreateModalPopup(timeMessage, "Skip Not Available", PopupButtons.OK);
			timeAlert.GetResult(result => {
				timeAlert.Close();
			});

			return;
		}

		var popup = PopupFactory.CreateModalPopup(
			"Watch a video to skip this objective",
			"Skip Objective?",
			PopupButtons.OKCancel
		);
		// Close runs for any result, right after the video request is made. The skip is spent only
		// when the video reports success.
		popup.GetResult(result => {
			if(result == PopupResult.OK)
			{
				AdManager.ShowRewardVideo(success => {
					if(success)
					{
						// Tracking reads the old objective's id before ChangeObjectives later
						// redraws the slot with the replacement.
						ObjectivesManager.TrackObjectiveSkip(slot.m_objective.objectiveId);

						ObjectivesManager.Instance.UseSkip();

						UserObjectiveProgress newObjective = ObjectivesManager.Instance.ClearSeriesObjective(slot.m_objective);
						if(newObjective != null)
							slot.ChangeObjectives(newObjective);

						//Refresh other objectives skip buttons
						foreach(SeriesObjectiveSlot seriesSlot in seriesSlots)
						{
							if(seriesSlot != slot)
							{
								seriesSlot.Refresh();
							}
						}
					}
					else
					{
						AdManager.DisplayNoAdsAvailablePopup();
					}
				}, AdManager.Placements.OBJECTIVE_SKIP);
			}
			popup.Close();
		});
	}

	public void OnSeriesCollectClick()
	{
		// Once the manager finishes collecting the series, the whole screen is rebuilt through
		// BuildObjectivesScreen instead of single slots being updated.
		ObjectivesManager.Instance.TryCollectActiveSeries(delegate() {
			BuildObjectivesScreen();
		});
	}

	public void OnDailyObjectiveCollectAllClick()
	{
		// The daily progress widget animates only when collection succeeds, and the series reward
		// display is updated in its callback.
		if(ObjectivesManager.Instance.TryCollectAllDailyObjectives())
		{
			dailyObjectivesProgress.CollectAnimation(() => {
				seriesRewardSlot.UpdateRewardData(ObjectivesManager.Instance.GetActiveSeriesReward());
			});
		}
	}
}
