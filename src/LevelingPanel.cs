/*
 * Shows a card's level and its shard progress toward the next level. Once enough shards are held,
 * it offers an upgrade button that asks ShardManager to perform the upgrade and raises OnLevelUp
 * when that succeeds.
 */
using System;
using UnityEngine;

using ObjectPersistence;

public class LevelingPanel : MonoBehaviour
{
    [SerializeField]
    UILabel levelLabel;

    [SerializeField]
    UILabel progressLabel;

    [SerializeField]
    UIProgressBar progressbar;

    [SerializeField]
    GameObject upgradeButton;

    [SerializeField]
    UILabel buttonLabel;

    public event Action OnLevelUp;

    /// <summary>
    /// Kept from the last ShowLevelInfo call; OnUpgradeClick upgrades the entry stored here.
    /// </summary>
    ShardData shardData;

    public void ShowLevelInfo(ShardData shardData)
    {
        this.shardData = shardData;

        if(shardData == null)
        {
            NGUITools.SetActive(gameObject, false);
        }
        else
        {
            NGUITools.SetActive(gameObject, true);

            levelLabel.text = "Level: " + shardData.Level;
            TunableCardLevels.CardLevel nextCardLevel = ShardManager.Instance.GetNextCardLevel(shardData);
            bool readyToUpgrade = false;
            float percentage = 0;
            // A null next level means the card is at its cap, so the bar is full and no upgrade is
            // offered.
            if (nextCardLevel != null)
            {
                progressLabel.text = string.Format("{0} / {1}", shardData.Shards, nextCardLevel.shards);
                readyToUpgrade = shardData.Shards >= nextCardLevel.shards;
                // The float cast avoids integer division: 30 of 50 shards gives 0.6, while 60 of
                // 50 sets readyToUpgrade, pins the bar to 1 and puts the cost on the button.
                percentage = shardData.Shards / (float)nextCardLevel.shards;
            }
            else
            {
                progressLabel.text = "MAX LEVEL REACHED";
                readyToUpgrade = false;
                percentage = 1;
            }

            if (readyToUpgrade)
            {
                progressbar.value = 1;
                buttonLabel.text = string.Format("{0} UPGRADE", nextCardLevel.cost);
                NGUITools.SetActive(upgradeButton, true);
            }
            else
            {
                progressbar.value = percentage;
                NGUITools.SetActive(upgradeButton, false);
            }
        }
    }

    public void OnUpgradeClick()
    {
        bool success = ShardManager.Instance.UpradeItem(shardData.Type, shardData.Id);
        if(success && OnLevelUp != null)
            OnLevelUp();
    }
}
