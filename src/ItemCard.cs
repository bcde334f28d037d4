/*
 * Shows an item card's state from its ShardData: rarity frame sprites, level label, lock icon,
 * shard progress bar, upgrade arrow and a notification badge, with counts and costs read from
 * ShardManager.Instance. Derived cards call SetLevelInfo, which stores the data and routes to
 * SetProgress or SetMaxProgress. The notification updates read the stored data, so until
 * SetLevelInfo runs they hide the badge.
 */
using DG.Tweening;
using UnityEngine;

using ObjectPersistence;

public class ItemCard : MonoBehaviour
{
	public enum FrameSize
	{
		small,
		large
	}

	[Header("Card Frame")]
	[SerializeField]
	protected UISprite frame;
	[SerializeField]
	protected UISprite frameBackground;
	[SerializeField]
	protected FrameSize frameSize;
	[SerializeField]
	protected GameObject circlePlus;

	[Header("Level Info")]
	[SerializeField]
	protected UILabel levelLabel;
	[SerializeField]
	protected UILabel powerLabel;
	[SerializeField]
	protected UILabel contactLabel;
	[SerializeField]
	protected UILabel progressLabel;
	[SerializeField]
	protected UISprite progressPillGlow;
	[SerializeField]
	protected UISlider progressBar;
	[SerializeField]
	protected UISprite upgradeArrow;
	[SerializeField]
	protected UISprite lockIcon;

	[Header("Notifications")]
	[SerializeField]
	private NotificationView notification;
	/// <summary>
	/// Written only by SetLevelInfo; the parameterless notification updates read it and hide the
	/// badge while it is null.
	/// </summary>
	private ShardData m_shardData;

	/// <summary>
	/// Shows the notification count for the stored data's whole shard type; a count of zero or less
	/// hides the badge.
	/// </summary>
	public void UpdateTypeNotification()
	{
		if (notification != null)
		{
			if (m_shardData == null)
			{
				notification.Hide();
			}
			else
			{
				int notifCount = ShardManager.Instance.NotificationCount(m_shardData.Type);
				if (notifCount > 0)
				{
					notification.ShowNotification(notifCount);
				}
				else
				{
					notification.Hide();
				}
			}
		}
	}

	/// <summary>
	/// Same as the parameterless version but takes the type directly, so it works without stored
	/// data.
	/// </summary>
	public void UpdateTypeNotification(ShardData.ShardType type)
	{
		if (notification != null)
		{
			int notifCount = ShardManager.Instance.NotificationCount(type);
			if (notifCount > 0)
			{
				notification.ShowNotification(notifCount);
			}
			else
			{
				notification.Hide();
			}
		}
	}

	/// <summary>
	/// Keys on both type and id and shows a badge without a number.
	/// </summary>
	public void UpdateIdNotification()
	{
		if (notification != null)
		{
			if (m_shardData == null)
			{
				notification.Hide();
			}
			else if (ShardManager.Instance.NotificationExists(m_shardData.Type, m_shardData.Id))
			{
				notification.ShowNotification();
			}
			else
			{
				notification.Hide();
			}
		}
	}

	protected void SetLevelInfo(ShardData shardData, ShardData.ShardType type, ShardData.RarityType rarity)
	{
		m_shardData = shardData;
		// Null data is shown locked, with zero progress toward the shard cost of the first level,
		// taken from GetNextCardLevel at level 0.
		if (shardData == null)
		{
			if (lockIcon != null)
			{
				NGUITools.SetActive(lockIcon.gameObject, true);
			}

			if (levelLabel != null)
			{
				NGUITools.SetActive(levelLabel.gameObject, false);
			}

			int levelOneShards = ShardManager.Instance.GetNextCardLevel(type, rarity, 0).shards;
			SetProgress(0, levelOneShards, true);

			if (upgradeArrow != null)
			{
				NGUITools.SetActive(upgradeArrow.gameObject, false);
			}
		}
		else
		{
			// Data at level 0 is also shown locked, but progress counts the shards already held.
			if (shardData.Level > 0)
			{
				if (lockIcon != null)
				{
					NGUITools.SetActive(lockIcon.gameObject, false);
				}

				if (levelLabel != null)
				{
					NGUITools.SetActive(levelLabel.gameObject, true);
					levelLabel.text = string.Format("LEVEL {0}", shardData.Level);
				}

				if (ShardManager.Instance.ItemIsMaxLevel(shardData))
				{
					SetMaxProgress();
				}
				else
				{
					SetProgress(shardData.Shards, ShardManager.Instance.ShardsNeededForUpgrade(shardData), false);
				}
			}
			else
			{
				if (lockIcon != null)
				{
					NGUITools.SetActive(lockIcon.gameObject, true);
				}

				if (levelLabel != null)
				{
					NGUITools.SetActive(levelLabel.gameObject, false);
				}
				SetProgress(shardData.Shards, ShardManager.Instance.ShardsNeededForUpgrade(shardData), true);
			}

			if (upgradeArrow != null)
			{
				NGUITools.SetActive(upgradeArrow.gameObject, ShardManager.Instance.UpgradeAvailable(type, shardData.Id));
			}
		}
	}

	/// <summary>
	/// Unlike SetLevelInfo, this has no null checks, so lockIcon, levelLabel and upgradeArrow must
	/// be assigned; the "0/0" text SetProgress writes is then cleared.
	/// </summary>
	protected void ShowZeroLevel()
	{
		NGUITools.SetActive(lockIcon.gameObject, false);
		NGUITools.SetActive(levelLabel.gameObject, true);
		levelLabel.text = string.Format("LEVEL {0}", 0);

		SetProgress(0, 0, true);
		progressLabel.text = string.Empty;

		NGUITools.SetActive(upgradeArrow.gameObject, false);
	}

	protected void SetPower(int power)
	{
		SetPower(power.ToString());
	}

	protected void SetPower(string powerString)
	{
		powerLabel.text = powerString;
	}

	protected void SetContact(int contact)
	{
		SetContact(contact.ToString());
	}

	protected void SetContact(string contactString)
	{
		contactLabel.text = contactString;
	}

	protected void SetMaxProgress()
	{
		progressLabel.text = "MAX";
		progressBar.value = 1f;
	}

	/// <summary>
	/// The glow needs at least one shard and a met cost: 5 of 5 lights it, 0 of 0 does not. A zero
	/// cost sets the bar to 0 instead of dividing by zero; 3 of 12 gives "3/12" and 0.25.
	/// </summary>
	protected void SetProgress(int currentNum, int fullNum, bool locked)
	{
		NGUITools.SetActive(progressPillGlow.gameObject, currentNum > 0 && currentNum >= fullNum);
		progressLabel.text = string.Format("{0}/{1}", currentNum, fullNum);
		progressBar.value = fullNum > 0 ? (float)currentNum / (float)fullNum : 0f;
	}

	/// <summary>
	/// Labels the remaining gap instead of a fraction: 3 of 10 while locked reads "7 MORE TO
	/// UNLOCK" with the bar at 0.3, and 10 of 10 reads "UNLOCK AVAILABLE!".
	/// </summary>
	public void ShowDescriptiveProgress(int currentNum, int fullNum, bool locked)
	{
		NGUITools.SetActive(progressPillGlow.gameObject, currentNum > 0 && currentNum >= fullNum);
		if (currentNum >= fullNum)
		{
			progressLabel.text = string.Format("{0} AVAILABLE!", locked ? "UNLOCK" : "UPGRADE");
		}
		else
		{
			progressLabel.text = string.Format("{0} MORE TO {1}", fullNum - currentNum, locked ? "UNLOCK" : "UPGRADE");
		}
		progressBar.value = fullNum > 0 ? (float)currentNum / (float)fullNum : 0f;
	}

	protected void SetFrame(ShardData.RarityType rarity)
	{
		// Sprite names come from the lowercased rarity plus the frame size: Epic with a large
		// frame gives "epic-large" and "epic-bg".
		string rarityString = string.Format("{0}-{1}", rarity.ToString().ToLower(), frameSize.ToString());
		string rarityBackgroundString = string.Format("{0}-bg", rarity.ToString().ToLower());
		// Legend and Classic keep their own frame sprites but use the epic background.
		if (rarity == ShardData.RarityType.Legend || rarity == ShardData.RarityType.Classic)
		{
			rarityBackgroundString = string.Format("{0}-bg", ShardData.RarityType.Epic.ToString().ToLower());
		}
		frame.spriteName = rarityString;
		frameBackground.spriteName = rarityBackgroundString;
	}

	/// <summary>
	/// Empty by default; derived cards override these two hooks.
	/// </summary>
	public virtual void SetTitle(string title)
	{
	}

	public virtual void FireButtonClick()
	{
	}
}
