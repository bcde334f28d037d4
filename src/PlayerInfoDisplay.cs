/*
 * Fills a player card panel from a Player and its shard progress. Text goes through a
 * LabelStringSetter by key, alongside a card texture, a level progress bar and an upgrade arrow.
 * Each of the four views is optional and skipped when its reference is null, so the component
 * works in layouts that have only some of them. A missing shard record is shown as zero progress
 * toward the first level.
 */
using System;
using ContentManagementSystem;
using ObjectPersistence;
using UnityEngine;
using CYVERA.Analytics;

public class PlayerInfoDisplay : MonoBehaviour
{
    [SerializeField]
    private LabelStringSetter stringSetter;
    [SerializeField]
    private UITexture playerTexture;
    [SerializeField]
    private UIProgressBar levelProgressBar;
    [SerializeField]
    private GameObject upgradeArrow;

    public void SetPlayerData(Player playerData)
    {
        // Null here means the player has no shard record, which drives the zero-progress branches
        // below.
        ShardData shardData = ShardManager.Instance.GetShardByTypeAndId(ShardData.ShardType.Player, playerData.Id);
        if (stringSetter != null)
        {
            stringSetter.SetLabelValue(LabelStringSetter.Keys.NAME, playerData.Name);
            stringSetter.SetLabelValue(LabelStringSetter.Keys.POWER, ShardManager.Instance.GetPlayerPower(playerData.Id));
            stringSetter.SetLabelValue(LabelStringSetter.Keys.CONTACT, ShardManager.Instance.GetPlayerContact(playerData.Id));

            if (shardData == null)
            {
                stringSetter.SetLabelValue(LabelStringSetter.Keys.LEVEL, string.Empty);
                // With no record, the target is the first level's shard count for this rarity. For
                // example, "0 / 10" if that level needs 10.
                stringSetter.SetLabelValue(LabelStringSetter.Keys.LEVEL_PROGRESS, string.Format("{0} / {1}", 0, ShardManager.Instance.GetNextCardLevel(ShardData.ShardType.Player, playerData.Rarity, 0).shards));
            }
            else
            {
                // A record at level 0 shows no level text, the same as having no record.
                if (shardData.Level > 0)
                {
                    stringSetter.SetLabelValue(LabelStringSetter.Keys.LEVEL, "LEVEL " + shardData.Level);
                }
                else
                {
                    stringSetter.SetLabelValue(LabelStringSetter.Keys.LEVEL, string.Empty);
                }

                if (ShardManager.Instance.ItemIsMaxLevel(shardData))
                {
                    stringSetter.SetLabelValue(LabelStringSetter.Keys.LEVEL_PROGRESS, "MAX");
                }
                else
                {
                    stringSetter.SetLabelValue(LabelStringSetter.Keys.LEVEL_PROGRESS, string.Format("{0} / {1}", shardData.Shards, ShardManager.Instance.ShardsNeededForUpgrade(shardData)));
                }
            }

            // Upper-cases the rarity enum name, so Rare gives "RARE CARD".
            stringSetter.SetLabelValue(LabelStringSetter.Keys.RARITY, string.Format("{0} CARD", playerData.Rarity.ToString().ToUpper()));
            stringSetter.SetLabelValue(LabelStringSetter.Keys.DESCRIPTION, playerData.Description);
            // The BIRTHDATE key carries birthplace and birthdate together. HEIGHT carries height
            // and weight with a "lbs" suffix.
            stringSetter.SetLabelValue(LabelStringSetter.Keys.BIRTHDATE, string.Format("{0} / {1}", playerData.BirthPlace, playerData.BirthdateString()));
            stringSetter.SetLabelValue(LabelStringSetter.Keys.HEIGHT, string.Format("{0} / {1} lbs", playerData.HeightString(), playerData.Weight));
            stringSetter.SetLabelValue(LabelStringSetter.Keys.DEBUT, playerData.DebutString());
        }

        if (playerTexture != null)
        {
            // Uses the alt-team card texture when the active user is using an alt team.
            if (DatabaseManager.ActiveUser.IsUsingAltTeam())
                playerTexture.mainTexture = TextureLibrary.GetPlayerCardTexture(playerData.Id, DatabaseManager.ActiveUser.AltTeam) as Texture2D;
            else
                playerTexture.mainTexture = TextureLibrary.GetPlayerCardTexture(playerData.Id) as Texture2D;
        }

        if (levelProgressBar != null)
        {
            if (shardData == null)
            {
                levelProgressBar.value = 0f;
            }
            else
            {
                if (ShardManager.Instance.ItemIsMaxLevel(shardData))
                {
                    levelProgressBar.value = 1f;
                }
                else
                {
                    // Fraction of shards collected toward the next level; for example, 30 of 40
                    // gives 0.75.
                    levelProgressBar.value = (float)shardData.Shards / (float)ShardManager.Instance.ShardsNeededForUpgrade(shardData);
                }
            }
        }

        if (upgradeArrow != null)
        {
            NGUITools.SetActive(upgradeArrow, ShardManager.Instance.UpgradeAvailable(ShardData.ShardType.Player, playerData.Id));
        }
    }

    /// <summary>
    /// Passes a value straight to the string setter. Unlike SetPlayerData, it has no null check, so
    /// stringSetter must be assigned.
    /// </summary>
    public void SetString(string key, string value)
    {
        stringSetter.SetLabelValue(key, value);
    }
}
