/*
 * Fills in and animates one player's row on a multiplayer round scorecard: name, portrait,
 * letter-grade chip, home-run count and longest distance. Awake records the name label's initial
 * text, and FactoryReset returns the row to a blank state that uses it. ShowInfo paints the row
 * from a PlayerGameRound and calls SetMultiplayerGrade for the chip. HideInfo does the same but
 * leaves the row invisible, so ShowAnimation can fade it in afterwards. The iTween moves started
 * by SetAnimation and SetAnimationToPosition clear isAnimationComplete, and their completion
 * callbacks set it again, so callers can poll IsAnimationComplete.
 */
using System;
using UnityEngine;

public class MPScorecardItem : MonoBehaviour
{
	/// <summary>
	/// Shown in score and distance labels when there is no positive value to display.
	/// </summary>
	private static readonly string EmptyField = "-";

	private static readonly float ShowAnimationDuration = 0.5f;

	private static readonly string DefaultPortaitBase = "NoImageAvailable";

	private static readonly Color LocalPlayerColor = new Color(0f, 0.7764706f, 1f);

	private static readonly Color PlayerNameColor = new Color(0f, 0.16470589f, 0.36078432f);

	private static readonly Color PlayerNameColorEliminated = new Color(0.1764706f, 0.25490198f, 0.36078432f);

	public static readonly Color ratingChipColorA = new Color(0.078431375f, 0.5921569f, 0.70980394f);

	public static readonly Color ratingChipColorB = new Color(0.011764706f, 0.57254905f, 0.32941177f);

	public static readonly Color ratingChipColorC = new Color(1f, 0.85882354f, 0.07450981f);

	public static readonly Color ratingChipColorDorF = new Color(0.7254902f, 0.08627451f, 0.09019608f);

	public static readonly Color ratingChipColorNA = new Color(0.25490198f, 0.25490198f, 0.25490198f);

	private static readonly Color m_opponentColor = new Color(0.8509804f, 0.41960785f, 0.06666667f);

	private static readonly Color m_lightGray = new Color(0.7529412f, 0.7529412f, 0.7529412f);

	private static readonly Color m_mediumGray = new Color(0.31764707f, 0.30588236f, 0.3019608f);

	private static readonly Color m_darkGray = new Color(0.20784314f, 0.20784314f, 0.21176471f);

	private static readonly Color m_almostWhite = new Color(0.96862745f, 0.9764706f, 0.99215686f);

	private static readonly Color m_labelDark = new Color(0.05490196f, 0.05490196f, 0.05490196f);

	private static readonly Color m_labelLight = new Color(0.54901963f, 0.54901963f, 0.54901963f);

	/// <summary>
	/// Cached on first access by the RoundResults property.
	/// </summary>
	private RoundResults m_roundResults;

	[SerializeField]
	private UIWidget hideRoot;

	[SerializeField]
	private MPPlayer playerHead;

	[SerializeField]
	public UILabel playerNameLabel;

	[SerializeField]
	private UILabel scoreLabel;

	[SerializeField]
	private UILabel longestLabel;

	[SerializeField]
	private UILabel longestHRLabel;

	[SerializeField]
	private UILabel longestHRTitle;

	[SerializeField]
	private UILabel scoreTitle;

	[SerializeField]
	private UILabel scoreUnits;

	[SerializeField]
	private GameObject byeTag;

	[SerializeField]
	private GameObject outTag;

	[SerializeField]
	private GameObject winnerTropy;

	[SerializeField]
	private UISprite longestBacking;

	[SerializeField]
	private UISprite scoreBacking;

	[SerializeField]
	private UISprite playerHeadBacking;

	[SerializeField]
	private UISprite playerNameBacking;

	[SerializeField]
	private UISprite multiplayerRatingChip;

	[SerializeField]
	private UILabel multiplayerRatingLabel;

	[SerializeField]
	private UILabel multiplayerRatingScoreLabel;

	[SerializeField]
	private UISprite grayoutSprite;

	/// <summary>
	/// Captured in Awake before any data is written, so FactoryReset can restore the placeholder
	/// name.
	/// </summary>
	private string defaultNameText;

	private float tweenFinalY;

	/// <summary>
	/// Compared against the active user's PlayerUsed in SetUserName to decide whether to show the
	/// account name.
	/// </summary>
	private int id;

	private bool isAnimationComplete;

	private bool m_unlockButton;

	private bool m_allowVerticalUpdates;

	public RoundResults RoundResults
	{
		get
		{
			// The screen lookup runs only while the cache is null, so a failed lookup is retried
			// on the next access.
			if (m_roundResults == null)
			{
				m_roundResults = ScreenManager.GetLoadedScreen("RoundResults") as RoundResults;
			}
			return m_roundResults;
		}
	}

	public MPPlayer PlayerHead
	{
		get
		{
			return playerHead;
		}
		set
		{
			playerHead = value;
		}
	}

	public bool IsAnimationComplete
	{
		get
		{
			return isAnimationComplete;
		}
	}

	private void Awake()
	{
		defaultNameText = playerNameLabel.text;
	}

	public void FactoryReset()
	{
		ToggleByeTag(false);
		ToggleOutTag(false);
		ToggleWinnerTrophy(false);
		SetAlpha(1f);
		playerHead.PlayerSpriteName = "hiddenImageIcon";
		playerHeadBacking.color = m_darkGray;
		playerNameBacking.color = m_darkGray;
		GetComponent<UISprite>().color = m_darkGray;
		longestBacking.color = m_mediumGray;
		scoreBacking.color = m_mediumGray;
		longestHRTitle.color = m_labelLight;
		scoreTitle.color = m_labelLight;
		scoreUnits.color = m_labelLight;
		playerHead.ActivateOutline = false;
		scoreLabel.text = string.Empty;
		longestLabel.text = string.Empty;
		playerNameLabel.text = defaultNameText;
		multiplayerRatingLabel.text = "B-";
		multiplayerRatingChip.gameObject.SetActive(false);
		if (multiplayerRatingScoreLabel != null)
		{
			multiplayerRatingScoreLabel.text = "--";
		}
	}

	public void HideInfo(PlayerGameRound playerGameRound, int playerOrder)
	{
		// The fields are filled while invisible so that a later ShowAnimation fades in a complete
		// row.
		hideRoot.alpha = 0f;
		ShowInfo(playerGameRound, playerOrder);
	}

	public void ShowAnimation()
	{
		// Fades hideRoot from its current alpha to fully opaque over ShowAnimationDuration, 0.5
		// seconds.
		TweenAlpha.Begin(hideRoot.gameObject, ShowAnimationDuration, 1f);
	}

	public void ShowInfo()
	{
		hideRoot.alpha = 1f;
	}

	public void ToggleWinnerTrophy(bool on)
	{
		if (winnerTropy != null)
		{
			winnerTropy.SetActive(on);
		}
	}

	public void ToggleByeTag(bool on)
	{
		if (byeTag != null)
		{
			byeTag.SetActive(on);
		}
	}

	public void ToggleOutTag(bool on)
	{
		// Shows or hides the gray-out sprite; the outTag field is not touched here.
		if (grayoutSprite != null && grayoutSprite.gameObject != null)
		{
			grayoutSprite.gameObject.SetActive(on);
		}
	}

	public void ShowInfo(PlayerGameRound playerGameRound, int playerIndex)
	{
		multiplayerRatingChip.gameObject.SetActive(true);
		playerNameLabel.text = DatabaseManager.BannedWords.wordData.ScrubWord(playerGameRound.Player.CyveraNickname);
		SetMultiplayerGrade(playerGameRound.Player);
		// A negative CyveraPlayerUsed means no roster player was chosen, so a numbered placeholder
		// portrait is used and the grade chip is hidden again. For example, playerIndex 2 gives
		// "NoImageAvailable3".
		if (playerGameRound.PlayerGame.CyveraPlayerUsed > -1)
		{
			playerHead.PlayerSpriteName = DatabaseManager.PlayerDb.GetPlayer(playerGameRound.PlayerGame.CyveraPlayerUsed).IconSpriteName;
		}
		else
		{
			multiplayerRatingChip.gameObject.SetActive(false);
			playerHead.PlayerSpriteName = "NoImageAvailable" + (playerIndex + 1);
		}
		if (playerGameRound.PlayerID == DerbyNetwork.Instance.User.ID)
		{
			playerHeadBacking.color = LocalPlayerColor;
			playerNameBacking.color = m_opponentColor;
			playerHead.ActivateOutline = false;
		}
		else
		{
			playerHeadBacking.color = Color.white;
			playerNameBacking.color = m_opponentColor;
			playerHead.ActivateOutline = false;
		}
		GetComponent<UISprite>().color = m_darkGray;
		longestBacking.color = m_almostWhite;
		scoreBacking.color = m_almostWhite;
		longestHRTitle.color = m_labelLight;
		scoreTitle.color = m_labelLight;
		scoreUnits.color = m_labelDark;
		scoreLabel.color = m_labelDark;
		longestLabel.color = m_labelDark;
		GetComponent<UISprite>().color = m_darkGray;
		bool isBot = playerGameRound.Player.IsBot;
		// A round counts as over when the game is completed or no seconds remain.
		bool isRoundOver = playerGameRound.Game.IsCompleted || playerGameRound.GameRound.SecondsRemaining <= 0;
		float actualRoundDuration = CYVERA.Network.MultiplayerBlackboard.ActualRoundDuration;
		// For a bot in a running round, the displayed score is an estimate that grows with elapsed
		// time rather than the bot's full HrTotal.
		if (isBot && !isRoundOver)
		{
			// Remaining time equal to the full duration means the round has not started, so dashes
			// are shown.
			bool hasStarted = (float)playerGameRound.GameRound.SecondsRemaining < actualRoundDuration;
			if (hasStarted)
			{
				// The duration is truncated to whole seconds before subtracting. For example, with
				// duration 120 and 90 seconds remaining: elapsed 30, progress 0.25, and with
				// HrTotal 8 the estimate rounds to 2.
				int secondsElapsed = (int)actualRoundDuration - playerGameRound.GameRound.SecondsRemaining;
				float progress = (float)secondsElapsed / actualRoundDuration;
				int estimatedHrs = (int)Mathf.Round(progress * (float)playerGameRound.HrTotal);
				scoreLabel.text = estimatedHrs.ToString();
				if (estimatedHrs > 0)
				{
					// During the first half of the round the shown distance is reduced by
					// playerIndex. For example, HrDistance 400 with index 1 shows the rounding of
					// 399.
					if (progress < 0.5f)
					{
						longestLabel.text = string.Format("{0}", Hud.RoundDistance((float)playerGameRound.HrDistance - (float)playerIndex));
					}
					else
					{
						longestLabel.text = string.Format("{0}", Hud.RoundDistance((float)playerGameRound.HrDistance));
					}
				}
				else
				{
					longestLabel.text = "-";
				}
			}
			else
			{
				scoreLabel.text = "-";
				longestLabel.text = "-";
			}
		}
		else if (playerGameRound.HrTotal > 0)
		{
			scoreLabel.text = playerGameRound.HrTotal.ToString();
			longestLabel.text = string.Format("{0}", Hud.RoundDistance(playerGameRound.HrDistance));
		}
		else
		{
			scoreLabel.text = "-";
			longestLabel.text = "-";
		}
		if (multiplayerRatingScoreLabel != null)
		{
			// The numeric rating is written only when the optional label is assigned.
			multiplayerRatingScoreLabel.text = playerGameRound.Player.Rating.ToString();
		}
	}

	private void SetMultiplayerGrade(CYVERA.Network.OnlinePlayer player)
	{
		// Defaults to "F" with the D/F colour. The chain below replaces it in 100-point bands from
		// 1100 upward; 2200 and above is "A+". For example, 1750 gives "B-" with the B colour. Any
		// rating under 1100 keeps "F".
		multiplayerRatingChip.gameObject.SetActive(true);
		multiplayerRatingLabel.text = "F";
		multiplayerRatingChip.color = ratingChipColorDorF;
		if (player.Rating >= 2200)
		{
			multiplayerRatingLabel.text = "A+";
			multiplayerRatingChip.color = ratingChipColorA;
		}
		else if (player.Rating >= 2100)
		{
			multiplayerRatingLabel.text = "A";
			multiplayerRatingChip.color = ratingChipColorA;
		}
		else if (player.Rating >= 2000)
		{
			multiplayerRatingLabel.text = "A-";
			multiplayerRatingChip.color = ratingChipColorA;
		}
		else if (player.Rating >= 1900)
		{
			multiplayerRatingLabel.text = "B+";
			multiplayerRatingChip.color = ratingChipColorB;
		}
		else if (player.Rating >= 1800)
		{
			multiplayerRatingLabel.text = "B";
			multiplayerRatingChip.color = ratingChipColorB;
		}
		else if (player.Rating >= 1700)
		{
			multiplayerRatingLabel.text = "B-";
			multiplayerRatingChip.color = ratingChipColorB;
		}
		else if (player.Rating >= 1600)
		{
			multiplayerRatingLabel.text = "C+";
			multiplayerRatingChip.color = ratingChipColorC;
		}
		else if (player.Rating >= 1500)
		{
			multiplayerRatingLabel.text = "C";
			multiplayerRatingChip.color = ratingChipColorC;
		}
		else if (player.Rating >= 1400)
		{
			multiplayerRatingLabel.text = "C-";
			multiplayerRatingChip.color = ratingChipColorC;
		}
		else if (player.Rating >= 1300)
		{
			multiplayerRatingLabel.text = "D+";
			multiplayerRatingChip.color = ratingChipColorDorF;
		}
		else if (player.Rating >= 1200)
		{
			multiplayerRatingLabel.text = "D";
			multiplayerRatingChip.color = ratingChipColorDorF;
		}
		else if (player.Rating >= 1100)
		{
			multiplayerRatingLabel.text = "D-";
			multiplayerRatingChip.color = ratingChipColorDorF;
		}
	}

	private Color GetMultiplayerChipColor(string ratingText)
	{
		// Returns the colour for the first grade letter found, checking A, then B, C, and D or F,
		// and falls back to the grey N/A colour. For example, "B+" gives the B colour.
		Color color = ratingChipColorNA;
		if (ratingText.Contains("A"))
		{
			return ratingChipColorA;
		}
		if (ratingText.Contains("B"))
		{
			return ratingChipColorB;
		}
		if (ratingText.Contains("C"))
		{
			return ratingChipColorC;
		}
		if (ratingText.Contains("D") || ratingText.Contains("F"))
		{
			return ratingChipColorDorF;
		}
		return color;
	}

	public void SetAlpha(float alpha)
	{
		// Sets the alpha of the UIWidget on this same object, which affects the whole row rather
		// than just hideRoot.
		GetComponent<UIWidget>().alpha = alpha;
	}

	public void SetUserName(string name, string spriteName, int id)
	{
		// The stored id persists, so later calls to the two-argument overload compare against it.
		this.id = id;
		SetUserName(name, spriteName);
	}

	public void SetUserName(string name, string spriteName)
	{
		playerNameLabel.text = DatabaseManager.BannedWords.wordData.ScrubWord(name);
		playerHead.PlayerSpriteName = spriteName;
		// For the active user's own row, the scrubbed Facebook name takes precedence when logged
		// in to Facebook. Otherwise the Cyvera account nickname is used when logged in to that
		// account.
		if (DatabaseManager.ActiveUser.PlayerUsed == id)
		{
			if (DerbyNetwork.Instance.IsLoggedInToFacebook())
			{
				// With Facebook logged in but no name available, the name passed in is kept.
				if (DerbyNetwork.Instance.FacebookName != null)
				{
					playerNameLabel.text = DatabaseManager.BannedWords.wordData.ScrubWord(DerbyNetwork.Instance.FacebookName);
				}
			}
			else if (DerbyNetwork.Instance.IsLoggedInToCyveraAccount())
			{
				playerNameLabel.text = DatabaseManager.BannedWords.wordData.ScrubWord(DerbyNetwork.Instance.User.CyveraNickname);
			}
		}
	}

	public void SetScore(int hrTotal, float longestHr)
	{
		// Zero or negative inputs show EmptyField instead of a number.
		if (hrTotal > 0)
		{
			scoreLabel.text = hrTotal.ToString();
		}
		else
		{
			scoreLabel.text = EmptyField;
		}
		if (longestHr > 0f)
		{
			longestLabel.text = string.Format("{0}", Hud.RoundDistance(longestHr));
		}
		else
		{
			longestLabel.text = EmptyField;
		}
	}

	public void SetHR(int hrTotal)
	{
		if (hrTotal > 0)
		{
			scoreLabel.text = hrTotal.ToString();
		}
		else
		{
			scoreLabel.text = EmptyField;
		}
	}

	public void SetUserColour()
	{
		playerHeadBacking.color = LocalPlayerColor;
		playerNameBacking.color = LocalPlayerColor;
	}

	public void SetDefaultColour()
	{
		playerHeadBacking.color = Color.white;
		playerNameBacking.color = Color.white;
	}

	public void SetAnimation(float animationDelay, bool allowVertical = false)
	{
		m_allowVerticalUpdates = allowVertical;
		isAnimationComplete = false;
		// Slides the row to local x 0 over one second after the delay. When iTween finishes, it
		// invokes HorizontalAnimationComplete on this object by name.
		iTween.MoveTo(base.gameObject, iTween.Hash("x", 0, "isLocal", true, "time", 1f, "delay", animationDelay, "looptype", "none", "oncomplete", "HorizontalAnimationComplete"));
	}

	public void SetAnimationToPosition(float animationDelay, float animationTime, float x, float y, bool unlockButton = false)
	{
		m_unlockButton = unlockButton;
		isAnimationComplete = false;
		// The tween is named "anim", and iTween calls VerticalAnimationComplete on this object
		// when the move ends. Renaming either callback method would leave isAnimationComplete
		// false.
		iTween.MoveTo(base.gameObject, iTween.Hash("name", "anim", "x", x, "y", y, "isLocal", true, "time", animationTime, "delay", animationDelay, "looptype", "none", "oncomplete", "VerticalAnimationComplete"));
	}

	public void HorizontalAnimationComplete()
	{
		isAnimationComplete = true;
	}

	public void VerticalAnimationComplete()
	{
		isAnimationComplete = true;
	}

	public int GetID()
	{
		return id;
	}

	public void SetEliminated()
	{
		playerHeadBacking.color = Color.white;
	}
}
