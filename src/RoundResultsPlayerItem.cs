/*
 * Displays one player's row in derby round results. Init binds a DerbyRound.PlayerInRound and
 * pushes it to an MPPlayerScoreOutput, then the row keeps a bit-flag eState. RefreshPlayerState
 * recomputes those flags from AuthenticAI round progress, and RefreshState turns them into sprite
 * alpha and name backing color. MoveTo slides the row, with Animating true until the tween's
 * completion callback fires. The You flag is set only by Init and is the one flag
 * RefreshPlayerState keeps, and every Refresh reads m_playerInRound, so Init must run before any
 * refresh.
 */
using UnityEngine;

public class RoundResultsPlayerItem : MonoBehaviour
{
    /// <summary>
    /// Flags combine bitwise, so a row can hold several at once, e.g. You and Advancing give 9, and
    /// each check masks out one bit.
    /// </summary>
    [System.Flags]
    public enum eState
    {
        Default = 0,
        You = 1,		// User
        Warning = 2,	//  Player won't advance if they don't win
        Bye = 4,		// Got a bye as default high seed
        Advancing = 8,	// Player is advancing
        Out = 16,		// Player won't be advancing after resolving all rounds
        Champion = 32
    };

    public DerbyRound.PlayerInRound Player
    {
        get
        {
            return m_playerInRound;
        }
    }

    public bool Animating
    {
        get
        {
            return m_animating;
        }
    }

    [SerializeField]
    private MPPlayerScoreOutput infoOutput = null;
    [SerializeField]
    private UILabel m_playerNameLabel = null;
    [SerializeField]
    private UISprite m_playerNameBacking = null;
    [SerializeField]
    private UILabel m_homeRunsLabel = null;
    [SerializeField]
    private UILabel m_homeRunDistanceLabel = null;


    private DerbyRound.PlayerInRound m_playerInRound;
    private bool m_animating = false;
    private eState m_state;

    /// <summary>
    /// One tween object is reused for every MoveTo; each call overwrites its time, target, ease and
    /// callback before running it.
    /// </summary>
    private MoveToTween m_moveTween = new MoveToTween();
    private Vector3 m_moveToPosition = Vector3.zero;

    private static float ALPHA_ADVANCE = .75f;
    private static float ALPHA_OUT = .5f;

    [Header("Colors")]
    [SerializeField]
    private Color m_userColor = new Color(0.07f, 0.75f, 0.96f);
    [SerializeField]
    private Color m_opponentColor = new Color(0.8509804f, 0.41960785f, 0.06666667f);

    public void Init( DerbyRound.PlayerInRound player )
    {
        m_state = eState.Default;
        m_playerInRound = player;

        if( infoOutput == null )
        {
            infoOutput = GetComponent<MPPlayerScoreOutput>();
        }

        infoOutput.SetUserData( m_playerInRound.m_player, string.Empty );

        // Marks the row as the user's own when its player matches DatabaseManager.SelectedPlayer;
        // this flag picks the name backing color in RefreshState.
        if( m_playerInRound.m_player == DatabaseManager.SelectedPlayer )
        {
            AddState( eState.You );
        }
        else
        {
            RemoveState( eState.You );
        }
        
        Refresh();
    }

    public void AddState( eState state )
    {
        // OR adds bits without touching the others, e.g. adding Warning (2) to You (1) gives 3.
        m_state |= state;
    }

    public void RemoveState( eState state )
    {
        // AND with the complement clears only the given bits, e.g. removing Out (16) from 25 (You,
        // Advancing, Out) leaves 9.
        m_state &= ~state;
    }

    public void ClearState()
    {
        m_state = eState.Default;
    }

    public void Refresh(int roundNumber)
    {
        Refresh();

        // After the usual refresh, the row is dimmed to 0.5 alpha only when roundNumber equals the
        // round in which this player was eliminated.
        if (roundNumber == m_playerInRound.m_eliminatedInRound)
        {
            GetComponent<UISprite>().alpha = 0.5f;
        }
    }

    public void Refresh()
    {
        // Pushes the home run count and longest home run into the score output, with the middle
        // argument passed as zero.
        infoOutput.InitPlayerScore(m_playerInRound.m_homeRuns, 0, m_playerInRound.m_longestHR);

        RefreshState();
    }

    public void RefreshPlayerState( int currentPositionIdx )
    {
        DerbyRound.eRoundState roundState = AuthenticAI.Instance.GetCurrentRound().m_roundState;

        // Clears every flag except You, so each call rebuilds Bye, Advancing, Warning, Out and
        // Champion from scratch, e.g. 9 (You, Advancing) becomes 1.
        m_state = ((m_state & eState.You) == eState.You ) ? eState.You : 0;

        // In the last round, flags are set only once the whole derby is complete: final position 0
        // gets Champion, and every other position gets Advancing.
        if (AuthenticAI.Instance.CurrentRoundIndex == AuthenticAI.Instance.NumRounds - 1)
        {
            // Final round
            if (AuthenticAI.Instance.DerbyComplete)
            {
                if (AuthenticAI.Instance.GetFinalPositionForPlayer(m_playerInRound.m_player.Id) == 0)
                {
                    // Is Champion
                    AddState(eState.Champion);
                }
                else
                {
                    AddState(eState.Advancing);
                }
            }
        }
        else if (roundState == DerbyRound.eRoundState.WaitingToComplete || roundState == DerbyRound.eRoundState.Complete)
        {
            // Outside the final round, once the round is waiting to complete or complete, index 0
            // in the first round also gets Bye, and indexes below m_playersToAdvance advance; with
            // 4 advancing, index 3 advances while index 4 gets Warning and Out.
            if (AuthenticAI.Instance.CurrentRoundIndex == 0 && currentPositionIdx == 0)
            {
                // Bye
                AddState(eState.Bye);
            }

            if (currentPositionIdx < AuthenticAI.Instance.GetCurrentRound().m_playersToAdvance)
            {
                AddState(eState.Advancing);
            }
            else
            {
                AddState(eState.Warning);
                AddState(eState.Out);
            }
        }
        else if (currentPositionIdx >= AuthenticAI.Instance.GetCurrentRound().m_playersToAdvance)
        {
            // We're not to advancing and the player has no more shots, show warning
            if (AuthenticAI.Instance.GetRoundsLeftForPlayer(m_playerInRound) == 0)
            {
                // While the round is still running, a player below the cut gets Warning only when
                // no rounds remain for them; otherwise only You can be set.
                AddState(eState.Warning);
            }
        }

        // Re-pushes the scores and applies the rebuilt flags through RefreshState.
        Refresh();
    }

    public void Refresh(System.Collections.Generic.List<DerbyRound> tiebreakerRounds, int currentPositionIdx)
    {
        RefreshPlayerState(currentPositionIdx);
    }

    public void RefreshState()
    {
        float targetAlpha = 1.0f;

        if ((m_state & eState.Advancing) == eState.Advancing)
        {
            targetAlpha = ALPHA_ADVANCE;
        }
        else
        {
            targetAlpha = 1.0f;
        }

        // Of all the flags, only Out changes the row sprite's alpha here, setting it to 0.5.
        if( (m_state & eState.Out) == eState.Out )
        {
            GetComponent<UISprite>().alpha = 0.5f;
        }

        // The You flag chooses the serialized user color for the name backing, and any other row
        // gets the opponent color.
        if ((m_state & eState.You) == eState.You)
        {
            m_playerNameBacking.color = m_userColor;
        }
        else
        {
            m_playerNameBacking.color = m_opponentColor;
        }
    }

    public void PlayScaleAnim()
    {
        // The label grows to 1.4 over 0.2s, then a second tween delayed by 0.2s returns it to 1.0,
        // giving a pulse of about 0.4s.
        iTween.ScaleTo( m_homeRunsLabel.gameObject, iTween.Hash( "scale", new Vector3( 1.4f, 1.4f, 1.0f), "time", 0.2f, "easetype", iTween.EaseType.easeInExpo ) );
        iTween.ScaleTo( m_homeRunsLabel.gameObject, iTween.Hash( "scale", new Vector3( 1.0f, 1.0f, 1.0f), "time", 0.2f, "delay", 0.2f, "easetype", iTween.EaseType.easeOutExpo ) );
    }

    public void MarkPlayerAsEliminated()
    {
        GetComponent<UISprite>().alpha = 0.5f;
    }

    public void MoveTo( Vector3 newPos, float time )
    {
        // A zero time snaps to the local position at once and leaves Animating unchanged; any
        // other time runs a linear tween, and Animating stays true until AnimComplete.
        if( time == 0 )
        {
            this.gameObject.transform.localPosition = newPos;
        }
        else
        {
            m_animating = true;
            m_moveToPosition = newPos;

            m_moveTween.Time = time;
            m_moveTween.Position = m_moveToPosition;
            m_moveTween.EaseType = iTween.EaseType.linear;
            // The tween calls AnimComplete by name on this GameObject, so renaming that method
            // would leave Animating stuck at true.
            m_moveTween.CompleteFunction = new TweenFunction() { TargetFunctionName = "AnimComplete", TargetObject = this.gameObject }; 
            m_moveTween.Run( this.gameObject );
        }

    }

    private void AnimComplete()
    {
        m_animating = false;
    }

}
