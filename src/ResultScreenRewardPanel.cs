/*
 * Runs the end-of-game reward screen. It reads the match stats and turns them into coin rewards
 * through tunable multipliers, then records objective progress. After that it plays an animated
 * sequence that counts each figure up and credits the active user's currency one block at a time.
 * ShowRewards gathers live data, while ShowDebugSequence loads inspector values instead; both end
 * by starting RewardSequence. That coroutine reveals the home-run row, then the distance row, then
 * a mode-specific victory row, shows each completed objective, saves the user list and calls
 * FirePanelComplete. The fields filled before the coroutine starts are the shared state it and the
 * Total properties read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObjectPersistence;
using UnityEngine;

public class ResultScreenRewardPanel : ResultScreenPanel
{
	[Header("Blocks")]
	[SerializeField] GameObject hrBlock;
	[SerializeField] GameObject distanceBlock;
	[SerializeField] GameObject victoryBlock;
	
	[Header("Labels")]
	[SerializeField] UILabel hrTotalLabel;
	[SerializeField] UILabel hrStreakLabel;
	[SerializeField] UILabel totalDistanceLabel;
	[SerializeField] UILabel longestHRLabel;
	[SerializeField] UILabel hrRewardLabel ;
	[SerializeField] UILabel distanceRewardLabel;

	[Header("Victory Bar")]
	[SerializeField] CardPack cardPack;
	[SerializeField] UISprite buckImage;
	[SerializeField] UISprite coinImage;
	[SerializeField] UILabel rewardAmount;
	[SerializeField] UILabel victoryTextLabel;
	[SerializeField] UISprite victoryAmountImage;
	
	[Header("Objective")]
	[SerializeField] HudObjectiveNotification objectiveNotification;
	
	/// <summary>
	/// Raw stat values shown in the count-ups, filled by ShowRewards or ShowDebugSequence before
	/// RewardSequence starts.
	/// </summary>
	float hrTotal;
	float hrStreak;
	float longestHr;
	float totalDist;

	/// <summary>
	/// One coin amount per stat from GetReward; the two hr rewards make up the first row and the
	/// two distance rewards the second.
	/// </summary>
	int hrTotalReward;
	int hrStreakReward;
	int longestReward;
	int totalDistReward;
	
	eGameMode gameMode;
	int arcadePoints;
	int arcadeRewardValue;
	    
	int derbyPlace;
	/// <summary>
	/// Tunable row whose Value matched the rounded finishing place; its Amount and Type are copied
	/// into the two fields below.
	/// </summary>
	ObjectPersistence.TunableReward derbyReward;
	int derbyRewardAmount;
	DerbyReward.eType derbyRewardType;

	/// <summary>
	/// Objectives completed this game, drained one at a time at the end of RewardSequence.
	/// </summary>
	Queue<UserObjectiveProgress> completedObjectiveQueue;

	bool isDebugMode = false;

	/// <summary>
	/// Inspector values read only by ShowDebugSequence, so the sequence can be played without a
	/// finished match.
	/// </summary>
	[HeaderAttribute("Debug Options")]
	[SerializeField] float hrTotalDebug = 10;
	[SerializeField] float hrStreakDebug = 5;
	[SerializeField] float longestHrDebug = 600;
	[SerializeField] float totalDistDebug = 3200;

	[SerializeField] int hrTotalRewardDebug = 100;
	[SerializeField] int hrStreakRewardDebug = 100;
	[SerializeField] int longestRewardDebug = 60;
	[SerializeField] int totalDistRewardDebug = 32;

	[SerializeField] eGameMode gameModeDebug = eGameMode.Arcade;
	[SerializeField] int arcadePointsDebug = 3000;
	[SerializeField] int arcadeRewardDebug = 30;

	[SerializeField] int derbyPlaceDebug = 1;
	[SerializeField] int derbyRewardAmountDebug = 5;
	[SerializeField] DerbyReward.eType derbyRewardTypeDebug = DerbyReward.eType.SeltaLor;

	/// <summary>
	/// Returns false regardless of isDebugMode, so the one-second wait in RewardSequence is skipped
	/// and every currency grant runs, including during ShowDebugSequence.
	/// </summary>
	bool IsDebugMode 
	{
		get
		{
            return false;
        }
	}

	/// <summary>
	/// Sums the four stat rewards, plus the arcade reward in Arcade or the derby amount when an
	/// Authentic derby pays Coins. With the debug defaults in Arcade that is 100 + 100 + 60 + 32 +
	/// 30 = 322.
	/// </summary>
	public int TotalCoinReward 
	{
		get
		{
			int rewardTotal = hrTotalReward + hrStreakReward + longestReward + totalDistReward;
			if( gameMode == eGameMode.Arcade )	            
			{
				rewardTotal+= arcadeRewardValue;
			} 
			else if( gameMode == eGameMode.Authentic && derbyRewardType == DerbyReward.eType.Coins )	          
			{
				rewardTotal += derbyRewardAmount;
			}
			return rewardTotal;
		}
	}

	/// <summary>
	/// Nonzero only for an Authentic derby whose reward type is SeltaLor, and then it is the whole
	/// derby amount.
	/// </summary>
	public int TotalBuckReward
	{
		get
		{
			return gameMode == eGameMode.Authentic && derbyRewardType == DerbyReward.eType.SeltaLor ? derbyRewardAmount : 0;
        }
	}

	public void ShowRewards()
	{
	    
		hrTotal = StatsTracker.Instance.GetStat( StatsTracker.eStatType.HRTotal);
		hrStreak = StatsTracker.Instance.GetStat( StatsTracker.eStatType.HRStreak);
		longestHr = StatsTracker.Instance.GetStat( StatsTracker.eStatType.LongestHR);
		totalDist = StatsTracker.Instance.GetStat( StatsTracker.eStatType.TotalDistance);

		// Each reward is its stat scaled by the matching tunable multiplier; a stat with no
		// multiplier row earns 0.
		hrTotalReward = GetReward( StatsTracker.eStatType.HRTotal, StatsTracker.Instance.GetStat( StatsTracker.eStatType.HRTotal));
		hrStreakReward = GetReward( StatsTracker.eStatType.HRStreak, StatsTracker.Instance.GetStat( StatsTracker.eStatType.HRStreak));
		longestReward = GetReward( StatsTracker.eStatType.LongestHR, StatsTracker.Instance.GetStat( StatsTracker.eStatType.LongestHR));
		totalDistReward = GetReward( StatsTracker.eStatType.TotalDistance, StatsTracker.Instance.GetStat( StatsTracker.eStatType.TotalDistance));

		gameMode = GameMode.GetGameMode();

		// Keeps the notification hidden until the objective step at the end of RewardSequence
		// shows it.
		objectiveNotification.SetHidden();
		// Every marking call below appends to this one list through ref, so it gathers completions
		// from general gameplay and from the mode-specific checks.
		List<ObjectPersistence.UserObjectiveProgress> completedObjectiveList = new List<ObjectPersistence.UserObjectiveProgress>();
        ObjectPersistence.ObjectivesManager.Instance.MarkGameplay(gameMode, ref completedObjectiveList);

		if( gameMode == eGameMode.Arcade ) 
		{
			arcadePoints = (int)StatsTracker.Instance.GetStat(StatsTracker.eStatType.Score);
			ObjectPersistence.TunableMultipler mult = DatabaseManager.TunableDB.TunableData.Multipliers.Find(x => x.StatType == StatsTracker.eStatType.Score);

			// Score divided by Per, then multiplied by Multiplier, then rounded to the nearest
			// int.
			arcadeRewardValue = Mathf.RoundToInt(arcadePoints / mult.Per * mult.Multiplier);

			ObjectPersistence.ObjectivesManager.Instance.CountArcadePoints(arcadePoints, ref completedObjectiveList);
		} 
		else if( gameMode == eGameMode.Authentic ) 
		{
			// The Placed stat is a float, so it is rounded before being matched against a
			// DerbySPRewards row by Value.
			derbyPlace = Mathf.RoundToInt(StatsTracker.Instance.GetStat(StatsTracker.eStatType.Placed));
			derbyReward = DatabaseManager.TunableDB.TunableData.DerbySPRewards.Find( reward => reward.Value == derbyPlace);
            
			derbyRewardAmount  = derbyReward.Amount;
			derbyRewardType = derbyReward.Type;

		    ObjectPersistence.ObjectivesManager.Instance.MarkDerbyPlace(derbyPlace, ref completedObjectiveList);
		}
		else if( gameMode == eGameMode.HeadToHead)
		{
			// In HeadToHead only a local victory is marked for objectives; the coin rewards stay
			// the stat-based ones.
			if( MultiplayerManager.Instance.CompletedGame.LocalPlayerVictory() ) 
			{
				ObjectPersistence.ObjectivesManager.Instance.MarkMultiplayerVictory(ref completedObjectiveList);
			}
		}

		isDebugMode = false;
		// Comes after all the marking calls above, so they see this game's progress before it is
		// reset.
		ObjectPersistence.ObjectivesManager.Instance.ResetSingleGameProgress();

		// The queue keeps the list's order, so objectives are shown in the order they were marked.
		completedObjectiveQueue = new Queue<ObjectPersistence.UserObjectiveProgress>( completedObjectiveList );

		StartCoroutine( RewardSequence() );
	}

 	/// <summary>
 	/// Loads the shown fields from the debug inspector values, skipping stats, tunables and
 	/// objective marking, then plays the same sequence. completedObjectiveQueue is not refilled
 	/// here, so the objective step runs only if a queue left from earlier still has entries.
 	/// </summary>
 	public override void ShowDebugSequence()
 	{
 		base.ShowDebugSequence();

 		hrTotal = hrTotalDebug;
		hrStreak = hrStreakDebug;
		longestHr = longestHrDebug;
		totalDist = totalDistDebug;

		hrTotalReward = hrTotalRewardDebug;
		hrStreakReward = hrStreakRewardDebug;
		longestReward = longestRewardDebug;
		totalDistReward = totalDistRewardDebug;

		arcadePoints = arcadePointsDebug;
		arcadeRewardValue = arcadeRewardDebug;

		derbyPlace = derbyPlaceDebug;
		derbyRewardAmount = derbyRewardAmountDebug;
		derbyRewardType = derbyRewardTypeDebug;

		gameMode = gameModeDebug;
		isDebugMode = true;

 		StartCoroutine( RewardSequence() );
 	}

	IEnumerator RewardSequence()
	{
		// Sets all three rows to zero alpha so each can fade in through BringInBox.
		SetupBlock( hrBlock );
		SetupBlock( distanceBlock );
		SetupBlock( victoryBlock );

		// Every label starts at 0 so nothing from a previous showing is visible before its
		// count-up.
		string zero = "0";
		hrTotalLabel.text = zero;
		hrStreakLabel.text = zero;
		totalDistanceLabel.text = zero;
		longestHRLabel.text = zero;
		hrRewardLabel.text = zero;
		distanceRewardLabel.text = zero;
		rewardAmount.text = zero;

		if( IsDebugMode ) 
		{
			yield return new WaitForSeconds(1);
		}

		// Each row's total is credited to Coins right after its count-up, so the balance grows row
		// by row rather than all at once.
		int hrReward = hrTotalReward + hrStreakReward;
		yield return hrBlock.GetComponent<ResultScreenRow>().BringInBox();
		yield return CountUpText( hrTotalLabel, 0, (int)hrTotal);
		yield return CountUpText( hrStreakLabel, 0, (int)hrStreak);
		yield return CountUpText( hrRewardLabel, 0, hrReward);

		if( !IsDebugMode )
		{
			DatabaseManager.ActiveUser.Coins += hrReward;
		}

		yield return hrBlock.GetComponent<ResultScreenRow>().PunchScaleRewardBlock();
		yield return new WaitForSeconds(.5f);

		int distReward = longestReward + totalDistReward;
		yield return distanceBlock.GetComponent<ResultScreenRow>().BringInBox();
		yield return CountUpText( longestHRLabel, 0, (int)longestHr);

		if( !IsDebugMode )
		{
			// Receives the total distance truncated to an int, before the distance label starts
			// counting.
			CurrencyBar.Instance.UpdatePlayerLevelBar((int)totalDist, 1);
		}

		// This count runs for 1 second instead of the default 0.5.
		yield return CountUpText( totalDistanceLabel, 0, (int)totalDist, 1.0f);
		yield return CountUpText( distanceRewardLabel, 0, distReward);

		if( !IsDebugMode )
		{
			DatabaseManager.ActiveUser.Coins += distReward;
		}

		yield return distanceBlock.GetComponent<ResultScreenRow>().PunchScaleRewardBlock();
		yield return new WaitForSeconds(.5f);

		// Arcade and HeadToHead get their own setup, and any other mode gets SetupDerbyMode. A
		// mode matching none of the three reward branches below never brings the victory block in,
		// so it stays at zero alpha.
		if(gameMode == eGameMode.Arcade)
		{
			SetupArcadeMode();
		}
		else if( gameMode == eGameMode.HeadToHead)
		{
			SetupMPMode();
		}
		else
		{
			SetupDerbyMode();
		}

		if( gameMode == eGameMode.Arcade )
		{
			yield return ShowArcadePointsReward();
		}
		else if( gameMode == eGameMode.Authentic )
		{
			yield return ShowVictoryCurrencyReward();
		}
		else if( gameMode == eGameMode.HeadToHead )
		{
			yield return ShowVictoryPackReward();
		}

		// Each objective is shown and awaited, with a half-second gap, before the next one is
		// dequeued.
		if( completedObjectiveQueue != null && completedObjectiveQueue.Count > 0 )
		{
		    while( completedObjectiveQueue.Count > 0 )
		    {
		        ObjectPersistence.UserObjectiveProgress objProg = completedObjectiveQueue.Dequeue();
		        yield return objectiveNotification.ShowObjective(objProg);
		        yield return new WaitForSeconds(.5f);
		    }
        }

		// Comes after every currency grant in this coroutine, so all credited amounts are in what
		// gets saved.
		DatabaseManager.UserDb.SaveList();

		// Tracker data is sent only when DerbyNetwork reports a connection; otherwise the local
		// save above is all that happens.
		if( DerbyNetwork.Instance.HasInternetConnection())
		{
			DerbyNetwork.Instance.UpdateUserTrackerData();
		}

		FirePanelComplete();
	}

	/// <summary>
	/// Each frame writes the floor of the lerp from start to end at elapsed/duration, formatted
	/// with N0 grouping. For example, 0 to 3200 over 0.5 s shows 1,600 at 0.25 s. The loop can stop
	/// short of end, so end is written again afterwards; a duration of 0 or less writes end at
	/// once.
	/// </summary>
	IEnumerator CountUpText( UILabel textItem, int start, int end, float duration = .5f, string suffix = "" )
	{
		float elapsedtime = 0;

		while( elapsedtime < duration )
		{
			textItem.text = string.Format("{0}{1}", Mathf.FloorToInt(Mathf.Lerp( start, end, (elapsedtime / duration))).ToString("N0"), suffix);
			elapsedtime += Time.deltaTime;

			yield return null;
		}

		textItem.text = string.Format("{0}{1}", end.ToString("N0"), suffix);
	}

	void SetupBlock( GameObject block )
	{
		block.GetComponent<ResultScreenRow>().PreanimSetup();
	}

	IEnumerator ShowBlock(GameObject block)
	{
		yield return block.GetComponent<ResultScreenRow>().BringInBox();
	}

	void SetupArcadeMode()
	{
		NGUITools.SetActive( victoryBlock, true );
		NGUITools.SetActive( cardPack.gameObject, false );
		NGUITools.SetActive( buckImage.gameObject, false);
		NGUITools.SetActive( coinImage.gameObject, true );
	}

	void SetupDerbyMode()
	{
		NGUITools.SetActive( victoryBlock, true );
		NGUITools.SetActive( cardPack.gameObject, false );
		NGUITools.SetActive( buckImage.gameObject, false);
		NGUITools.SetActive( coinImage.gameObject, true );
	}

	/// <summary>
	/// A loss hides the whole victory row; a win shows only the card pack icon.
	/// </summary>
	void SetupMPMode()
	{
		if( !MultiplayerManager.Instance.CompletedGame.LocalPlayerVictory() ) 
		{
			NGUITools.SetActive( victoryBlock, false );
		} else
		{
			NGUITools.SetActive( cardPack.gameObject, true );
			NGUITools.SetActive( buckImage.gameObject, false);
			NGUITools.SetActive( coinImage.gameObject, false );
		}
	}

	/// <summary>
	/// Counts the points into the victory text with a " points" suffix, then counts up and credits
	/// the arcade coin reward.
	/// </summary>
	IEnumerator ShowArcadePointsReward()
	{
		yield return victoryBlock.GetComponent<ResultScreenRow>().BringInBox();

		yield return CountUpText( victoryTextLabel, 0, arcadePoints, .5f, " points" );
		yield return CountUpText( rewardAmount, 0, arcadeRewardValue);

		if( !IsDebugMode ) {
			DatabaseManager.ActiveUser.Coins += arcadeRewardValue;
		}

		yield return victoryBlock.GetComponent<ResultScreenRow>().PunchScaleRewardBlock();
	}

	/// <summary>
	/// The amount and the ordinal place are written directly rather than counted up, and only the
	/// icon for the reward type is shown. Any type other than Coins is credited to SeltaLor.
	/// </summary>
	IEnumerator ShowVictoryCurrencyReward()
	{
		NGUITools.SetActive( victoryBlock, true );
		NGUITools.SetActive( cardPack.gameObject, false );
		NGUITools.SetActive( buckImage.gameObject, derbyRewardType == DerbyReward.eType.SeltaLor);
		NGUITools.SetActive( coinImage.gameObject, derbyRewardType == DerbyReward.eType.Coins );

		rewardAmount.text = derbyRewardAmount.ToString("n0");
		victoryTextLabel.text = string.Format("{0} PLACE!", CircleClock.AddOrdinal( derbyPlace ));

		yield return victoryBlock.GetComponent<ResultScreenRow>().BringInBox();

		if( !IsDebugMode ) 
		{
			if( derbyRewardType == DerbyReward.eType.Coins ) 
			{
				DatabaseManager.ActiveUser.Coins += derbyRewardAmount;
			}
			else 
			{
				DatabaseManager.ActiveUser.SeltaLor += derbyRewardAmount;
			}
		}

		yield return victoryBlock.GetComponent<ResultScreenRow>().PunchScaleRewardBlock();
	}

	IEnumerator ShowVictoryPackReward()
	{
		if( !MultiplayerManager.Instance.CompletedGame.LocalPlayerVictory() ) 
		{
			NGUITools.SetActive( victoryBlock, false );
			yield break;
		}

		NGUITools.SetActive( cardPack.gameObject, true );
		NGUITools.SetActive( buckImage.gameObject, false);
		NGUITools.SetActive( coinImage.gameObject, false );

		bool packEarned = false;
		// The no-slot message appears only when the game carries no victory pack and no pack slot
		// is free. In every other case the pack data is set and the row punches.
		if( MultiplayerManager.Instance.CompletedGame.VictoryPack == null  && !RewardManager.Instance.IsVictoryPackSlotAvailable() )
		{
			rewardAmount.text = string.Empty;
			victoryTextLabel.text = "NO EMPTY PACK SLOTS AVAILABLE!";
			cardPack.ShowActive(false);
			NGUITools.SetActive( victoryAmountImage.gameObject, false );
		}
		else
		{
			cardPack.SetPackData( MultiplayerManager.Instance.CompletedGame.VictoryPack );
		
			rewardAmount.text = "1";
			victoryTextLabel.text = "VICTORY!";
			packEarned = true;
		}

		yield return victoryBlock.GetComponent<ResultScreenRow>().BringInBox();
		
		if( packEarned ) 
		{
			yield return victoryBlock.GetComponent<ResultScreenRow>().PunchScaleRewardBlock();
		}
	}

	/// <summary>
	/// Returns amount / Per * Multiplier rounded to the nearest int; for example, a distance of
	/// 3200 with Per 100 and Multiplier 1 gives 32. With no multiplier row for the stat, the reward
	/// is 0.
	/// </summary>
	int GetReward( StatsTracker.eStatType statType, float amount )
	{
		ObjectPersistence.TunableMultipler mult = DatabaseManager.TunableDB.TunableData.Multipliers.Find(x => x.StatType == statType);	

		if( mult != null ) {
			return Mathf.RoundToInt(amount / mult.Per * mult.Multiplier);
		} else {
			return 0;
		}
	}
}
