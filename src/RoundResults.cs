/*
 * Shows a three-round derby results board, runs the AI batters one at a time with short hit
 * animations until the human is up, and moves between rounds with a single Next button. On the
 * first show the board is built straight from the current round. On later shows the pause music
 * resumes, and once the transition in is done the SimulateResults coroutine runs. Each click is
 * routed by the derby and round state held in AuthenticAI.Instance. m_allowButtonInput blocks
 * clicks while a coroutine runs, and SetButtonEnabled opens them again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ObjectPersistence;
using CYVERA.Analytics;

public class RoundResults : ScreenBase
{
	// How long before the next AI sim will run
	public static float ANIMATION_TIME = 1.5f;    
	/// <summary>
	/// Pause after each animated AI hit. It only applies while m_currentAnimTime is above zero.
	/// </summary>
	public static float DELAY_BETWEEN_AI_SIM_TIME = 0.5f;

	// Serialized Fields
	[SerializeField] UIButton m_button;
	[SerializeField] UILabel m_nextButtonLabel;
	[SerializeField] UILabel m_panelLabel;
	[SerializeField] Transform m_backingTransform;
	[SerializeField] UILabel m_payoutLabel1;
	[SerializeField] UILabel m_payoutLabel2;
	[SerializeField] UILabel m_payoutLabel3;
	/// <summary>
	/// Each list is paired by index with round.m_players in SetupBoard, so a list must not hold
	/// more items than the round has players.
	/// </summary>
	[SerializeField] List<RoundResultsPlayerItem> m_Round1Players;
	[SerializeField] List<RoundResultsPlayerItem> m_Round2Players;
	[SerializeField] List<RoundResultsPlayerItem> m_Round3Players;
	[SerializeField] UISprite trophyTop;
	[SerializeField] UISprite trophyBottom;

	// Private fields
	Hud				m_hud					= null;
	AudioManager 	m_audioManager			= null;
	/// <summary>
	/// Stays true until the first Next click. While it is true, OnShow builds the board and
	/// TransitionInComplete does not start simulating.
	/// </summary>
	bool 			m_introBoard			= true;
	/// <summary>
	/// Checked at the top of OnNextClicked so that a click during a running coroutine is ignored.
	/// </summary>
	bool 			m_allowButtonInput		= true;
	/// <summary>
	/// Set to zero by the Skip branch of OnNextClicked, which stops the per-batter animation and
	/// delay in SimulateResults. Reset to ANIMATION_TIME each time simulation starts.
	/// </summary>
	float 			m_currentAnimTime		= ANIMATION_TIME;

    public override void OnAwake()
    {
        base.OnAwake();
    }

    public override void OnStart()
    {
        base.OnStart();
    }

	protected override void OnShow()
	{
		AnalyticsManager.Track(EventNames.RoundResults, null);

		if ( m_audioManager == null )
		{
			m_audioManager = GameObject.FindObjectOfType( typeof( AudioManager ) ) as AudioManager;
		}

		if ( m_hud == null )
		{
			m_hud = ScreenManager.GetLoadedScreen<Hud>("Hud");
		}

		// Turns off touch on the playfield while the board is shown. TransitionOutComplete turns
		// it back on.
		TouchManager.Instance.ScreenTouchable = false;
		TouchManager.Instance.PreGameScreen = true;

		if(!m_introBoard)
		{
			// Music restarts only when the user music category is at exactly full volume.
			if ( !AudioController.IsPlaying( "PauseMenu_Loop" ) && AudioController.GetCategoryVolume("USER_MUSIC") == 1.0f )
			{
				AudioController.PlayMusic( "PauseMenu_Loop" );
			}

			// Duck BaBaBaa SFX for Mobile Clients
			if ( m_audioManager != null ) 
			{
				m_audioManager.SetAudioDucker( 1.0f, 0.1f, 0.75f );
			}
		}
		else
		{
			SetupBoard();
		}

		UpdateScreenText();
		SetButtonEnabled(true);
	}

	public override void TransitionIn()
	{		
		AudioController.Play("UI_Board_TransIn");
		base.TransitionIn();
	}
	
	public override void TransitionInComplete()
	{
		if (!m_introBoard)
		{
			// Redraws the board before simulating, then waits ANIMATION_TIME before the first AI
			// batter.
			RefreshResults(AuthenticAI.Instance.GetCurrentRound().m_atBat, false);
			StartCoroutine(SimulateResults(ANIMATION_TIME));
		}
	}

	/// <summary>
	/// Binds each item of the current round's list to the player at the same index and refreshes
	/// it. It then fills the three payout labels.
	/// </summary>
	void SetupBoard()
	{
		int roundNumber = AuthenticAI.CurrentRoundNumber();		

		DerbyRound round = AuthenticAI.Instance.GetCurrentRound();

		var playerItems = CurrentRoundPlayerItems();

		for (int i=0; i < playerItems.Count; ++i) 
		{
			var playerItem = playerItems[i];
			playerItem.Init(round.m_players[i]);
			playerItem.Refresh(AuthenticAI.CurrentRoundNumber());
		}

		// set the rewards
		TunableReward stage1Reward = DatabaseManager.TunableDB.TunableData.DerbySPRewards.Find( (TunableReward reward) => { return reward.Value == 1; } );
		TunableReward stage2Reward = DatabaseManager.TunableDB.TunableData.DerbySPRewards.Find( (TunableReward reward) => { return reward.Value == 2; } );
		TunableReward stage3Reward = DatabaseManager.TunableDB.TunableData.DerbySPRewards.Find( (TunableReward reward) => { return reward.Value == 3; } );

		m_payoutLabel1.text = stage1Reward.Amount.ToString();
		m_payoutLabel2.text = stage2Reward.Amount.ToString();
		m_payoutLabel3.text = stage3Reward.Amount.ToString();
	}

	/// <summary>
	/// A Blank round gets the whole board rebuilt. Any other state only refreshes the existing
	/// items.
	/// </summary>
	void RefreshResults( DerbyRound.PlayerInRound atBatPlayer, bool wasBatterSimmed)
	{
		DerbyRound round = AuthenticAI.Instance.GetCurrentRound();

		if(round.m_roundState == DerbyRound.eRoundState.Blank)
		{
			SetupBoard();
		}
		else
		{
			RefreshRoundItems();
		}
	}

	/// <summary>
	/// Any round number other than 2 or 3 falls back to the round 1 list.
	/// </summary>
	List<RoundResultsPlayerItem> CurrentRoundPlayerItems()
	{
		var roundNumber = AuthenticAI.CurrentRoundNumber();

		var playerItems = m_Round1Players;
		if (roundNumber == 2) 
		{
			playerItems = m_Round2Players;
		}
		else if (roundNumber == 3)
		{
			playerItems = m_Round3Players;
		}

		return playerItems;
	}

	void RefreshRoundItems( List<RoundResultsPlayerItem> roundPlayerItems, int roundNumber )
	{
		// update results
		for ( int i = 0; i < roundPlayerItems.Count; ++i )
		{
			RoundResultsPlayerItem item = roundPlayerItems[i];
			item.Refresh( roundNumber );
		}
	}

	void RefreshRoundItems()
	{        
		var playerItems = CurrentRoundPlayerItems();

		// update results
		RefreshRoundItems(playerItems, AuthenticAI.CurrentRoundNumber());
	}

	/// <summary>
	/// Matches on reference equality with item.Player and returns null when no item holds the
	/// player.
	/// </summary>
	RoundResultsPlayerItem GetPlayerItemForPlayer( List<RoundResultsPlayerItem> playerItems, DerbyRound.PlayerInRound player )
	{
		RoundResultsPlayerItem return_item = null;

		for ( int i = 0; i < playerItems.Count; ++i )
		{
			RoundResultsPlayerItem item = playerItems[i];

			if ( item.Player == player )
			{
				return_item = item;
				break;
			}
		}

		return return_item;
	}

	/// <summary>
	/// Advances AI batters until the user is up, the round is waiting to complete or complete, or
	/// the derby is over. The loop only yields after an animated hit. After a skip, the remaining
	/// AI batters are therefore simulated within the same frame.
	/// </summary>
	IEnumerator SimulateResults( float initialWaitTime = 0.0f )
	{
		if ( initialWaitTime != 0.0f )
		{
			yield return new WaitForSeconds( initialWaitTime );
		}

		bool userAtBat = false;
		DerbyRound round = AuthenticAI.Instance.GetCurrentRound();
		int round_number = AuthenticAI.CurrentRoundNumber();
		List<RoundResultsPlayerItem> round_items = m_Round1Players;

		if(round_number == 2)
		{
			round_items = m_Round2Players;
		}
		else if(round_number == 3)
		{
			round_items = m_Round3Players;
		}

		List<DerbyRound.PlayerInRound> playersInRound = round.m_players;

		// Resetting here stops an earlier skip from suppressing animations in this run.
		m_currentAnimTime = ANIMATION_TIME;

		while(!userAtBat && round.m_roundState != DerbyRound.eRoundState.WaitingToComplete && round.m_roundState != DerbyRound.eRoundState.Complete && !AuthenticAI.Instance.DerbyComplete)
		{
			bool wasBatterSimmed = false;
			// Returns true when the user is the next batter. wasBatterSimmed reports whether an AI
			// batter actually produced a result this pass.
			userAtBat = AuthenticAI.Instance.SimulatePlayer( out wasBatterSimmed );
			DerbyRound.PlayerInRound atBatPlayer = AuthenticAI.Instance.GetCurrentRound().m_atBat;

			if ( !userAtBat && atBatPlayer != null )
			{
				RefreshResults( atBatPlayer, wasBatterSimmed );

				if ( wasBatterSimmed && m_currentAnimTime > 0.0f )
				{
					// get this player's result item
					RoundResultsPlayerItem playerItem = GetPlayerItemForPlayer(round_items, atBatPlayer);

					if(playerItem != null)
					{
						AudioController.Play("SFX_BaseballHitBig");
						playerItem.PlayScaleAnim();

						yield return new WaitForSeconds( DELAY_BETWEEN_AI_SIM_TIME );
					}
				}
			}
		}

		// From round 2 onward, the Hud versus panel is shown before the user bats.
		if(userAtBat && round_number > 1)
		{
			// preview the player's stats before they lock in.
			m_hud.DisplayVersusPanel();
		}

		UpdateScreenText();
		EnableDragging(true);
		SetButtonEnabled(true);

		yield break;
	}

	void EnableDragging(bool enable)
	{
		m_backingTransform.GetComponent<Collider>().enabled = enable;
	}

	/// <summary>
	/// Round number 3 reads "FINAL ROUND". Otherwise the index is shown one-based, so
	/// CurrentRoundIndex 1 gives "ROUND 2".
	/// </summary>
	void UpdateScreenText()
	{
		// update the button text
		SetNextButtonText();

		// update the panel text
		if ( AuthenticAI.CurrentRoundNumber() == 3 )
		{
			m_panelLabel.text = "Final Round";
		}
		else
		{
			m_panelLabel.text = "Round " + (AuthenticAI.Instance.CurrentRoundIndex + 1);
		}

		m_panelLabel.text = m_panelLabel.text.ToUpper();
	}

	/// <summary>
	/// Picks the label from the state. Derby over gives "Complete". In progress gives Play or Skip,
	/// depending on who bats. Otherwise the label names the round to advance to or start.
	/// </summary>
	void SetNextButtonText()
	{
		string buttonText;

		if (AuthenticAI.Instance.DerbyComplete)
		{
			buttonText = "Complete";
		}
		else if ( AuthenticAI.Instance.GetCurrentRound().m_roundState == DerbyRound.eRoundState.InProgress)
		{
			if (AuthenticAI.Instance.IsUserAtBat == true)
			{
				buttonText = "Play";
			}
			else
			{
				buttonText = "Skip";
			}
		}
		else
		{
			int displayRound = AuthenticAI.Instance.CurrentRoundIndex;
			if (AuthenticAI.Instance.GetCurrentRound().m_roundState == DerbyRound.eRoundState.WaitingToComplete)
			{
				displayRound++;
				// With NumRounds 3 and CurrentRoundIndex 1, displayRound becomes 2, which equals
				// NumRounds-1, so the label is "Advance to Final Round". With index 0,
				// displayRound is 1 and the label is "Advance to Round 2".
				if (displayRound == AuthenticAI.Instance.NumRounds-1)
				{
					buttonText = "Advance to Final Round";
				}
				else
				{				
					buttonText = "Advance to Round " + (displayRound+1);
				}
			}
			else if (AuthenticAI.Instance.IsFinalRound)
			{
				buttonText = "Start Final Round";
			}
			else
			{				
				buttonText = "Start Round " + (displayRound + 1);
			}
		}

		m_nextButtonLabel.text = buttonText;
	}

	public override void TransitionOutComplete()
	{
		TouchManager.Instance.ScreenTouchable = true;
		TouchManager.Instance.PreGameScreen = false;

		base.TransitionOutComplete();
	}

	/// <summary>
	/// Starts the next round in AuthenticAI and refreshes the list that matches the new index. It
	/// then launches simulation with a 0.5 second lead. The button comes back after 0.5 seconds, so
	/// Skip can be pressed while batters are simulated.
	/// </summary>
	IEnumerator BeginSimmingRound()
	{
		AuthenticAI.Instance.StartNextRound();

		if (AuthenticAI.Instance.CurrentRoundIndex == 1)
		{
			RefreshRoundItems(m_Round1Players, AuthenticAI.Instance.CurrentRoundIndex);
		}
		else if (AuthenticAI.Instance.CurrentRoundIndex == 2)
		{
			RefreshRoundItems(m_Round2Players, AuthenticAI.Instance.CurrentRoundIndex);
		}

		SetNextButtonText();

		StartCoroutine(SimulateResults( 0.5f ));

		yield return new WaitForSeconds(0.5f);
		SetButtonEnabled(true);
	}

	/// <summary>
	/// Starts the next round and rebuilds the board and text, but does not simulate. The following
	/// click is routed again by the new round state.
	/// </summary>
	IEnumerator BeginNextRound()
	{
		AuthenticAI.Instance.StartNextRound();

		if ( AuthenticAI.Instance.CurrentRoundIndex == 1 )
		{
			RefreshRoundItems( m_Round1Players, AuthenticAI.Instance.CurrentRoundIndex );
		}
		else if ( AuthenticAI.Instance.CurrentRoundIndex == 2 )
		{
			RefreshRoundItems( m_Round2Players, AuthenticAI.Instance.CurrentRoundIndex );
		}

		UpdateScreenText();
		SetupBoard();

		yield return new WaitForSeconds(0.5f);
		EnableDragging(true);
		SetButtonEnabled(true);
	}	
	
	/// <summary>
	/// Sets the input gate and the button collider together, so a click is blocked both in code and
	/// physically.
	/// </summary>
	void SetButtonEnabled(bool enabled)
	{
		m_allowButtonInput = enabled;
		m_button.GetComponent<Collider>().enabled = enabled;

		if(enabled)
		{
			m_button.UpdateColor(true, true);
		}
		else
		{
			m_button.UpdateColor(false, true);
		}
	}

	void OnNextClicked()
	{
		if (!m_allowButtonInput)
		{
			return;
		}
		m_introBoard = false; // if we are going through the loop, don't play the intro sequences anymore

		// Only single player mode reacts to the button. In any other mode the click only clears
		// m_introBoard.
		if ( GameMode.GetPlayMode() == ePlayMode.SinglePlayer )
		{
			if (AuthenticAI.Instance.DerbyComplete)
			{
				m_allowButtonInput = false;
				SetButtonEnabled(false);
				// Started by name, as a string, not through the IEnumerator.
				StartCoroutine("DisplayTrophyRoutine");
			}
			else
			{	
				DerbyRound round = AuthenticAI.Instance.GetCurrentRound();
				if(round.m_roundState == DerbyRound.eRoundState.Blank)
				{	
					EnableDragging(false);
					m_allowButtonInput = false;
					StartCoroutine(BeginSimmingRound());
				}
				else if(round.m_roundState == DerbyRound.eRoundState.WaitingToComplete)
				{	
					EnableDragging(false);
					m_allowButtonInput = false;
					StartCoroutine(BeginNextRound());
				}
				else if (AuthenticAI.Instance.IsUserAtBat)
				{
					m_allowButtonInput = false;
					// The user's at bat begins and the Hud takes over. m_allowButtonInput stays
					// false until something else enables the button again.
					AuthenticAI.Instance.StartHumanAtBat();

					ScreenManager.ShowScreen( "Hud", false );
					AudioController.Play( "Crowd_Applause" );
					AudioController.Stop( "PauseMenu_Loop" );

					if ( m_audioManager != null )
					{
						m_audioManager.SetAudioDucker( 1.0f, 1.0f, 0.8f );

						// Round index 0 plays the name intro. Later rounds play the round-specific
						// intro sequence.
						if ( AuthenticAI.Instance.CurrentRoundIndex == 0 )
						{
							m_audioManager.PlayIntroNameSpeech();
						}
						else if ( AuthenticAI.Instance.CurrentRoundIndex > 0 )
						{
							m_audioManager.PlayIntroSpeechSequence( AuthenticAI.Instance.CurrentRoundIndex, false );
						}
					}
				}
				else // skip simming player and view their results now!
				{
					// Skips the remaining animations. The running SimulateResults coroutine reads
					// m_currentAnimTime and turns the button back on when it ends.
					SetButtonEnabled(false);
					m_currentAnimTime = 0.0f;
				}
			}
		}
	}

	/// <summary>
	/// Uses the top trophy if any eliminated player in the current round has a batting order above
	/// 0, and the bottom one otherwise. It then plays a scale, fade, camera shake and sound
	/// sequence before telling the Hud the game ended.
	/// </summary>
	IEnumerator DisplayTrophyRoutine()
	{
		yield return new WaitForSeconds(0.5f);
		bool topPlayerWon = false;
		UISprite trophyToUse = trophyBottom;

		List<DerbyRound.PlayerInRound> round3players = AuthenticAI.Instance.GetCurrentRound().GetPlayers();

		for(int i = 0; i < round3players.Count; ++i)
		{
			DerbyRound.PlayerInRound player = round3players[i];

			if (player.eliminated && player.m_battingOrder > 0)
			{
				topPlayerWon = true;
				trophyToUse = trophyTop;
			}
		}

		trophyToUse.gameObject.SetActive(true);
		trophyToUse.alpha = 0;
		// A time of 0 snaps the scale to 100 at once, so the next tween shrinks it down to normal
		// size.
		iTween.ScaleTo(trophyToUse.gameObject, new Vector3(100, 100, 100), 0);
		iTween.ScaleTo(trophyToUse.gameObject, iTween.Hash("scale", Vector3.one, "delay", 0.25f, "time", 0.25f));
		yield return new WaitForSeconds(0.25f);
		TweenColor.Begin(trophyToUse.gameObject, 0.1f, Color.white);
		yield return new WaitForSeconds(0.30f);
		AudioController.Play("SFX_PitchBall");

		Camera camera = ScreenManager.Instance.GetCamera();
		iTween.ShakePosition(camera.gameObject, iTween.Hash("x", 0.065f, "y", 0.08f, "time", 0.25f));
		yield return new WaitForSeconds(0.05f);
		AudioController.Play("SFX_Camera");
		yield return new WaitForSeconds(0.5f);
		m_hud.GameEnded();
		yield return new WaitForSeconds(0.5f);
		// Uses m_audioManager without the null check done elsewhere in this class.
		m_audioManager.SetAudioDucker( 1.0f, 1.0f, 0.8f );
	}
}
