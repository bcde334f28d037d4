/*
 * Drives one row of a results table: a username, scores for two rounds and a finals, a subtotal
 * and total, optional longest-home-run labels, and highlight, elimination and slide-in effects.
 * Scores are stored per round, with -1 meaning no score, and every SetRoundScore call recomputes
 * the subtotal and total from the stored array. Awake wires the round labels into an index array
 * and resets all three scores, so it must run before any SetRoundScore call. The multiplayer flag
 * changes which longest-HR labels are used and how their text is formatted.
 */
using UnityEngine;

public class PlayerResultRow : MonoBehaviour
{
	private bool m_gameIsMultiplayer = false;
	private int m_id;

	public UISprite m_backing;
	public UISprite m_round2Backing;
	public UISprite m_finalsBacking;
	public UILabel m_username;
	public UILabel m_round1Label;
	public UILabel m_round2Label;
	public UILabel m_subtotalLabel;
	public UILabel m_finalsLabel;
	public UILabel m_totalLabel;

	public float m_animationTime = 1;
	/// <summary>
	/// Indexes 0 and 1 are the two rounds and index 2 the finals; the array is filled in Awake.
	/// </summary>
	private UILabel[] m_roundLabel = new UILabel[3];

	private Color m_userColor = new Color(0.95f,0.39f,0.11f);
	private Color m_defaultColor = new Color(0, 0.255f, 0.376f);
	
	/// <summary>
	/// -1 marks a round with no score yet; the indexes match m_roundLabel.
	/// </summary>
	private int[] m_roundScore = new int[]{-1,-1,-1};

	public UISprite m_EliminatedStrike;
	public UILabel m_round1LongestHR;
	public UILabel m_round2LongestHR;
	public UILabel m_round3LongestHR;

	public UILabel m_round1LongestHRText;
	public UILabel m_round2LongestHRText;
	public UILabel m_round3LongestHRText;


	public UILabel[] m_labelsToFadeWhenEliminted;

	public bool GameIsMultiplayer
	{
		get{return m_gameIsMultiplayer;}
		set{m_gameIsMultiplayer = value;}
	}

	void Awake()
	{
		m_roundLabel[0] = m_round1Label;
		m_roundLabel[1] = m_round2Label;
		m_roundLabel[2] = m_finalsLabel;
		
		m_username.color = m_defaultColor;
		m_round1Label.color = m_defaultColor;
		m_round2Label.color = m_defaultColor;
		m_subtotalLabel.color = m_defaultColor;
		m_finalsLabel.color = m_defaultColor;
		m_totalLabel.color = m_defaultColor;

		SetRoundScore(0, -1);
		SetRoundScore(1, -1);
		SetRoundScore(2,-1);

		NGUITools.SetActive(m_round1LongestHR.gameObject, false);
		NGUITools.SetActive(m_round2LongestHR.gameObject, false);

		if(m_gameIsMultiplayer)
		{
			NGUITools.SetActive(m_round3LongestHR.gameObject, false);

			//Round 1 & 2 labels are different for the multiplayer version
			NGUITools.SetActive(m_round1LongestHRText.gameObject, false);
			NGUITools.SetActive(m_round2LongestHRText.gameObject, false);
			NGUITools.SetActive(m_round3LongestHRText.gameObject, false);
		}
	}

	public void SetCurrentUser()
	{
		m_username.color = m_userColor;
		m_round1Label.color = m_userColor;
		m_round2Label.color = m_userColor;
		m_subtotalLabel.color = m_userColor;
		m_finalsLabel.color = m_userColor;
		m_totalLabel.color = m_userColor;
	}

	public void setOpponentUser()
	{
		m_username.color = m_defaultColor;
		m_round1Label.color = m_defaultColor;
		m_round2Label.color = m_defaultColor;
		m_subtotalLabel.color = m_defaultColor;
		m_finalsLabel.color = m_defaultColor;
		m_totalLabel.color = m_defaultColor;
	}

	public void SetBarToGrey()
	{
		m_backing.color = new Color(0.85f,0.85f,0.85f);

		// Both extra backings are optional and change only when both are assigned.
		if(m_round2Backing != null && m_finalsBacking != null)
		{
			m_round2Backing.alpha = 0.0f;
			m_finalsBacking.alpha = 0.0f;
		}
	}

	public void SetBarToWhite()
	{
		m_backing.color = new Color(1.0f, 1.0f, 1.0f);

		if(m_round2Backing != null && m_finalsBacking != null)
		{
			m_round2Backing.alpha = 0.078f;
			m_finalsBacking.alpha = 0.078f;
		}
	}

	public void SetUsername(string name)
	{
		m_username.text = name;
	}

	public void SetLongestHR(int roundIdx, float distance)
	{
		// The round 1 labels are the default, so roundIdx 0 and any unmatched index, including 2
		// in a single-player game, fall through to them.
		UILabel distLabel = m_round1LongestHR;
		UILabel label = m_round1LongestHRText;

		if(roundIdx == 1)
		{
			distLabel = m_round2LongestHR;
			label = m_round2LongestHRText;
		}
		else if(roundIdx == 2 && m_gameIsMultiplayer)
		{
			distLabel = m_round3LongestHR;
			label = m_round3LongestHRText;
		}
		
		// -1 hides the distance label, and in multiplayer also its caption label.
		if(distance == -1)
		{
			distLabel.gameObject.SetActive(false);

			if(m_gameIsMultiplayer)
			{
				label.gameObject.SetActive(false);
			}
		}
		else
		{
			distLabel.gameObject.SetActive(true);

			if(m_gameIsMultiplayer)
			{
				label.gameObject.SetActive(true);
				// Multiplayer rows show only the distance next to a separate caption, while
				// single-player rows put the caption in the same label.
				distLabel.text = string.Format("{0} ft",Hud.RoundDistance(distance));
			}
			else
			{
				distLabel.text = string.Format("Longest HR {0} ft",Hud.RoundDistance(distance));
			}
		}
	}

	public void SetRoundScore(int roundIdx, int score)
	{
		m_roundLabel[roundIdx].text = score == -1? "-" : score.ToString();
		m_roundScore[roundIdx] = score;

		// The subtotal sums rounds 0 and 1, and the total adds the finals, each skipping -1
		// entries: scores 12, -1, -1 give a subtotal and total of 12, and a finals score of 7 then
		// makes the total 19.
		int subtotal = 0;

		//Sum up the subtotal
		for(int i = 0; i < 2; i++)
		{
			if(m_roundScore[i] != -1)
			{
				subtotal += m_roundScore[i];
			}
		}

		int total = subtotal;

		//If eiter player has finals scored add this to the total
		if(m_roundScore[2] != -1)
		{
			total += m_roundScore[2];
		}
		
		m_subtotalLabel.text = subtotal == -1 ? "-" : subtotal.ToString();
		m_totalLabel.text = total == -1 ? "-" : total.ToString();
	}

	public void SetEliminated()
	{
		m_EliminatedStrike.gameObject.SetActive(true);
		for(int i = 0; i < m_labelsToFadeWhenEliminted.Length; i++)
		{
			// Every listed label is dimmed to a quarter alpha.
			m_labelsToFadeWhenEliminted[i].alpha = 0.25f;
		}

		// The strike width is the username's printed width times its label scale plus 10, capped
		// at the label's line width; a printed width of 80 at scale 1 gives 90.
		Vector2 usrName = NGUIText.CalculatePrintedSize(m_username.text);
		Vector3 usrScale = m_username.transform.localScale;

		Vector3 scale = m_EliminatedStrike.transform.localScale;
		float pixelWidth = (usrName.x * usrScale.x) + 10;
		if(pixelWidth > m_username.lineWidth)
		{
			pixelWidth = m_username.lineWidth;
		}

		m_EliminatedStrike.transform.localScale = new Vector3(pixelWidth, scale.y, scale.z);
		// Centering the strike at the username's x plus half its width makes it start at the
		// username's x.
		m_EliminatedStrike.transform.localPosition = new Vector3(m_username.transform.localPosition.x + pixelWidth/2,
																	m_username.transform.localPosition.y,
																	m_username.transform.localPosition.z);

		m_EliminatedStrike.MakePixelPerfect();
	}

	public void SetAnimation(float animationDelay)
	{
		// Slides the row to local x 0 after the given delay, leaving y and z unchanged.
		iTween.MoveTo(this.gameObject, iTween.Hash("x", 0, 
		"isLocal", true, 
		"time", m_animationTime, 
		"delay", animationDelay, 
		"looptype", "none"));
	}
	
	public void SetID(int id)
	{
		m_id = id;
	}
	
	public int GetID()
	{
		return m_id;
	}
	
	public void SetAnimationToPosition(float animationDelay, float animationTime, float x, float y)
	{
		iTween.MoveTo(this.gameObject, iTween.Hash("x", x, "y", y, 
		                                           "isLocal", true, 
		                                           "time", animationTime, 
		                                           "delay", animationDelay, 
		                                           "looptype", "none"));
	}

	public int GetRoundScore(int round)
	{
		// Returns -1 for a round with no score.
		return m_roundScore[round];
	}
}
