/*
 * Drives the profile panel's name label and level bar. AnimateLevelBar adds distance through
 * LevelManager, suspends CurrencyBar's level update and tweens the bar's slider with iTween.
 * iTween calls FillLevelBarUpdate on each step and FillLevelBarComplete at the end, which lifts
 * the suspension.
 */
using UnityEngine;

public class PlayerStats : MonoBehaviour {

	[SerializeField]
	LevelBar m_playerLevelBar;

	[SerializeField]
	UILabel m_playerName;

	bool m_updateBar = false;
	float m_levelProgress = 0.0f;
	int m_currentReward = 0;
	float m_currentLevelMod = 1.0f;

	public void Init()
	{
		UpdatePlayerLevel();
		SetOfflineProfileInfo();
	}

	public void UpdatePlayerProfileName()
	{
		//At any time, if a player goes online, was offline, we need to update the player name
		if(DerbyNetwork.Instance.LoginStatus >= LoginStatusType.JOINED && !string.IsNullOrEmpty(DerbyNetwork.Instance.User.CyveraNickname))
		{
			this.m_playerName.text = DerbyNetwork.Instance.User.CyveraNickname;
		}
		else
		{
			SetOfflineProfileInfo();
		}
	}

	public void UpdatePlayerLevel()
	{
		m_levelProgress = LevelManager.Instance.GetLevelProgress();
		var curLevel = "Level " + LevelManager.Instance.CurrentLevel.ToString();
		var nextLevel = (LevelManager.Instance.CurrentLevel + 1).ToString();
		// At the top level the next-level label is left empty.
		if(LevelManager.Instance.CurrentLevel == LevelManager.Instance.GetMaxLevel())
		{
			nextLevel = string.Empty;
		}
		m_playerLevelBar.ShowInfo(curLevel, nextLevel, m_levelProgress);
	}

	void SetOfflineProfileInfo()
	{
		var playerName = Localization.instance.Get("$PlayerProfileName");
		// Offline, the name is the nickname followed by " (OFFLINE)", or the localized default
		// when there is no nickname.
		if(!string.IsNullOrEmpty(DerbyNetwork.Instance.User.CyveraNickname))
		{
			playerName = DerbyNetwork.Instance.User.CyveraNickname + " (OFFLINE)";
		}
		UpdatePlayerNameLabel(playerName);
	}

	void UpdatePlayerNameLabel(string playerName)
	{
		m_playerName.text = playerName;
	}

	public void AnimateLevelBar(float distance, float animTime)
	{
		//Stop additional star rewards for leveling up during animation
		CurrencyBar.Instance.SuspendPlayerLevelUpdate = true;
		int starGained = 0;
		int levelsGained = 0;
		float curLevelSliderValue = m_playerLevelBar.GetSliderValue();
		LevelManager.Instance.IncrementDistance(distance, out levelsGained, out starGained);
		// The target counts whole levels gained: starting from 0.8, one level gained with 0.3
		// progress tweens to 1.3.
		float newLevelSliderValue = levelsGained + LevelManager.Instance.GetLevelProgress();

		iTween.ValueTo(this.gameObject, iTween.Hash("from", curLevelSliderValue, "to", newLevelSliderValue, "time", animTime, "onupdate", "FillLevelBarUpdate",
			"onupdatetarget", this.gameObject, "oncomplete", "FillLevelBarComplete", "oncompletetarget", this.gameObject, "easetype", iTween.EaseType.easeInOutQuad));
		//star reward here!
		m_currentReward = starGained;
	}

	public void FillLevelBarUpdate(object value)
	{
		// m_currentLevelMod is the next whole-level boundary; passing it empties the bar and
		// advances the labels from the shown next-level number. Tweening 0.8 to 1.3, value 1.05
		// crosses 1, so the labels go from Level N and N+1 to Level N+1 and N+2, and the fill is
		// 0.05.
		if((float)value >= m_currentLevelMod)
		{
			m_playerLevelBar.SetFillPercentage(0.0f, false);
			m_currentLevelMod += 1.0f;

			int curLevelValue = int.Parse(m_playerLevelBar.GetValueLabel());
			m_playerLevelBar.SetLabel(string.Format("Level {0}", curLevelValue));
			m_playerLevelBar.SetValueLabel((curLevelValue + 1).ToString());
		}
		m_playerLevelBar.SetFillPercentage(((float)value - (m_currentLevelMod - 1.0f)), false);
	}

	public void FillLevelBarComplete()
	{
		// Resets the boundary for the next animation.
		m_currentLevelMod = 1.0f;
		//Set availlability to add additional rewards to something above 0
		CurrencyBar.Instance.SuspendPlayerLevelUpdate = false;
	}
}
