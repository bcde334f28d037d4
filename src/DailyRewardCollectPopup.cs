/*
 * Fills a popup that announces one collected daily reward. ShowCollectPopup first hides every
 * reward visual, then shows only the one matching the reward type and writes a matching sentence
 * into the description label. Coin and MLBuck rewards use fixed icons. Boost rewards are looked up
 * in the consumable database for their sprite and name. Pack rewards are looked up through the
 * card pack manager. A reward type with no branch leaves every visual hidden and the text as
 * "You've earned ".
 */
using System.Text;
using UnityEngine;

public class DailyRewardCollectPopup : MonoBehaviour
{
	[SerializeField]
	private UILabel m_descriptionLabel;
	[SerializeField]
	private global::UnityEngine.GameObject m_coinIcon;
	[SerializeField]
	private global::UnityEngine.GameObject m_buckIcon;
	[SerializeField]
	private UISprite m_boostIcon;
	[SerializeField]
	private UISprite m_boostIconShadow;
	[SerializeField]
	private CardPack m_cardPack;

	/// <summary>
	/// Hiding every visual first means a popup that is reused never keeps the icon from an earlier
	/// reward.
	/// </summary>
	public void ShowCollectPopup(ObjectPersistence.TunableReward reward)
	{
		NGUITools.SetActive(m_coinIcon, false);
		NGUITools.SetActive(m_buckIcon, false);
		NGUITools.SetActive(m_boostIcon.gameObject, false);
		NGUITools.SetActive(m_boostIconShadow.gameObject, false);
		NGUITools.SetActive(m_cardPack.gameObject, false);
		StringBuilder stringBuilder = new StringBuilder("You've earned ");
		if (reward.Type == DerbyReward.eType.Coins)
		{
			NGUITools.SetActive(m_coinIcon, true);
			// An "s" is added only when Amount is above 1, so 1 gives "You've earned 1 Coin!" and
			// 3 gives "You've earned 3 Coins!".
			stringBuilder.AppendFormat("{0} Coin{1}!", reward.Amount, (reward.Amount > 1) ? "s" : string.Empty);
		}
		else if (reward.Type == DerbyReward.eType.SeltaLor)
		{
			NGUITools.SetActive(m_buckIcon, true);
			stringBuilder.AppendFormat("{0} MLBuck{1}!", reward.Amount, (reward.Amount > 1) ? "s" : string.Empty);
		}
		else if (reward.Type == DerbyReward.eType.Boost)
		{
			ObjectPersistence.IConsumable consumable = DatabaseManager.ConsumableDb.GetConsumable(reward.Boost);
			NGUITools.SetActive(m_boostIcon.gameObject, true);
			NGUITools.SetActive(m_boostIconShadow.gameObject, true);
			m_boostIcon.spriteName = consumable.IconName;
			m_boostIconShadow.spriteName = consumable.IconName;
			// The word "Boost" is removed from the consumable name because the format string adds
			// "Boost" (or "Boosts") itself.
			string boostName = consumable.Name.Replace("Boost", string.Empty);
			stringBuilder.AppendFormat("{0} {1} Boost{2}!", reward.Amount, boostName, (reward.Amount > 1) ? "s" : string.Empty);
		}
		else if (reward.Type == DerbyReward.eType.Pack)
		{
			ObjectPersistence.PackData packConfigByType = ObjectPersistence.CardPackManager.Instance.GetPackConfigByType(reward.packType, reward.packName);
			m_cardPack.SetPackData(packConfigByType);
			NGUITools.SetActive(m_cardPack.gameObject, true);
			stringBuilder.AppendFormat("{0} {1}{2}!", reward.Amount, packConfigByType.PackName, (reward.Amount > 1) ? "s" : string.Empty);
		}
		m_descriptionLabel.text = stringBuilder.ToString();
	}
}
