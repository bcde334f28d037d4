/*
 * Draws one day's cell in a daily reward strip. SetupRewardIcon stores the reward, sets the check
 * mark and glow, and fills the amount and day labels. ShowIcon then picks the visual for the
 * reward type. An active cell is raised above its neighbours and animated by PopActive.
 */
using System.Collections;
using DG.Tweening;
using ObjectPersistence;
using UnityEngine;

public class DailyRewardIcon : MonoBehaviour
{
	[SerializeField]
	private UISprite m_checkMarkIcon;
	[SerializeField]
	private UILabel m_awardDescription;
	[SerializeField]
	private UILabel m_rewardAmount;
	[SerializeField]
	private UISprite m_buckIcon;
	[SerializeField]
	private UISprite m_coinIcon;
	[SerializeField]
	private CardPack m_cardPack;
	[SerializeField]
	private UISprite m_boostIcon;
	[SerializeField]
	private UISprite m_boostIconShadow;
	[SerializeField]
	private UILabel m_boostTitle;
	[SerializeField]
	private global::UnityEngine.GameObject m_glow;
	private bool showUnknownRewardIcon;
	private TunableReward rewardData;

	public void SetupRewardIcon(TunableReward dailyReward, bool active, bool awarded, bool hasDoubler, int currentDay, bool hidden)
	{
		rewardData = dailyReward;
		NGUITools.SetActive(m_checkMarkIcon.gameObject, awarded);
		NGUITools.SetActive(m_glow.gameObject, active);
		ShowIcon(rewardData);
		// N0 gives whole numbers with group separators, so an Amount of 1500 shows as "x1,500" in
		// an English culture.
		m_rewardAmount.text = $"x{dailyReward.Amount:N0}";
		// currentDay is zero-based, so 0 shows "DAY 1".
		m_awardDescription.text = "DAY " + (currentDay + 1);
		if (active)
		{
			// Passing true also collects inactive widgets, so a child shown later is raised too.
			// Adding 25 to every depth draws the active cell over the cells beside it.
			foreach (UIWidget widget in base.GetComponentsInChildren<UIWidget>(true))
			{
				widget.depth += 25;
			}
			StartCoroutine(PopActive());
		}
	}

	/// <summary>
	/// The tween waits 0.5 s, then scales the cell to 1.3 over 1 s. DOTween runs the sequence
	/// itself, so the coroutine only yields once and ends.
	/// </summary>
	private IEnumerator PopActive()
	{
		Sequence seq = DOTween.Sequence();
		seq.AppendInterval(0.5f);
		seq.Append(base.transform.DOScale(1.3f, 1f).SetEase(Ease.InOutBack));
		seq.Play();
		yield return null;
	}

	public void ShowIcon(TunableReward reward)
	{
		// The boost shadow is not hidden here; only its sprite is set in the Boost case.
		NGUITools.SetActive(m_boostIcon.gameObject, false);
		NGUITools.SetActive(m_buckIcon.gameObject, false);
		NGUITools.SetActive(m_coinIcon.gameObject, false);
		NGUITools.SetActive(m_cardPack.gameObject, false);
		switch (reward.Type)
		{
		case DerbyReward.eType.Boost:
		{
			IConsumable consumable = DatabaseManager.ConsumableDb.GetConsumable(reward.Boost);
			m_boostIcon.spriteName = consumable.IconName;
			m_boostIconShadow.spriteName = consumable.IconName;
			// For single boosts and packs the "x1" count is hidden, because the icon alone is
			// enough.
			if (reward.Amount <= 1)
			{
				NGUITools.SetActive(m_rewardAmount.gameObject, false);
			}
			NGUITools.SetActive(m_boostIcon.gameObject, true);
			break;
		}
		case DerbyReward.eType.Coins:
			NGUITools.SetActive(m_coinIcon.gameObject, true);
			break;
		case DerbyReward.eType.SeltaLor:
			NGUITools.SetActive(m_buckIcon.gameObject, true);
			break;
		case DerbyReward.eType.Pack:
		{
			PackData packConfigByType = CardPackManager.Instance.GetPackConfigByType(reward.packType, reward.packName);
			m_cardPack.SetPackData(packConfigByType);
			if (reward.Amount <= 1)
			{
				NGUITools.SetActive(m_rewardAmount.gameObject, false);
			}
			NGUITools.SetActive(m_cardPack.gameObject, true);
			break;
		}
		}
	}
}
