/*
 * Extends CardReveal to show level, stats and shard progress for cards that can be upgraded. The
 * SetLevelInfo overloads record which card is shown and set the level text or lock icon. They draw
 * progress either at once or through the AnimateProgress coroutine. A full bar triggers the unlock
 * or upgrade effect and registers a notification with ShardManager and the bottom nav.
 * currentValueNum holds the last drawn shard count, which the next animated call starts from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObjectPersistence;
using UnityEngine;

public class UpgradeableCardReveal : CardReveal
{
    #region Level Objects
    [Header("Level Objects")]
    [SerializeField]
    protected UILabel levelLabel = null;
    [SerializeField]
    protected UILabel powerLabel = null;
    [SerializeField]
    protected UILabel contactLabel = null;
    [SerializeField]
    protected UILabel progressLabel = null;
    [SerializeField]
    protected UISprite progressPillGlow = null;
    [SerializeField]
    protected UISlider progressBar = null;
    [SerializeField]
    protected UISprite upgradeArrow = null;
    [SerializeField]
    protected UISprite lockIcon = null;
    [SerializeField]
    protected GameObject newItemNotification = null;

    /// <summary>
    /// Set by the zero-progress reset and by non-animated SetProgress; AnimateProgress leaves it
    /// unchanged.
    /// </summary>
    private int currentValueNum = 0;
    #endregion

    #region Unlock FX
    [Header("Unlock FX")]
    [SerializeField]
    protected Animator progressFxAnimator = null;
    /// <summary>
    /// Once set, the unlock/upgrade animation is not triggered again, since nothing in this class
    /// resets the flag.
    /// </summary>
    private bool upgradeFxShowing = false;
    #endregion

    /// <summary>
    /// Remembered so ShowUpgradeOrUnlock registers its notification for the card currently shown.
    /// </summary>
    ShardData.ShardType m_currentCardType;
    int m_currentId;

    protected void SetLevelInfo(int level, int shards, int id, ShardData.ShardType type, ShardData.RarityType rarity, bool animate = false)
    {
        m_currentCardType = type;
        m_currentId = id;

        // Level 0 with 0 shards is drawn as a new locked card: lock icon, empty bar, the first
        // level's shard target and the new-item badge.
        if (level == 0 && shards == 0)
        {
            currentValueNum = 0;
            SetLevel(0);
            SetProgress(0, ShardManager.Instance.GetNextCardLevel(type, rarity, 0).shards, true, false);
            ShowUpgradeArrow(false);
            if (newItemNotification != null)
            {
                NGUITools.SetActive(newItemNotification, true);
            }
            return;
        }

        SetLevel(level);
        if (ShardManager.Instance.ItemIsMaxLevel(type, id))
        {
            SetMaxProgress();
        }
        else
        {
            // A level of 0 or below counts as locked, so the label reads UNLOCK instead of
            // UPGRADE.
            SetProgress(shards, ShardManager.Instance.ShardsNeededForUpgrade(type, rarity, level), (level <= 0), animate);
        }
        ShowUpgradeArrow(ShardManager.Instance.UpgradeAvailable(type, id, shards));
    }

    /// <summary>
    /// In the null case, m_currentCardType and m_currentId keep their previous values, because they
    /// are set only when shardData exists.
    /// </summary>
    protected void SetLevelInfo(ShardData shardData, ShardData.ShardType type, ShardData.RarityType rarity, bool animate = false)
    {
        if (shardData != null)
        {
            m_currentCardType = shardData.Type;
            m_currentId = shardData.Id;
        }

        if (shardData == null)
        {
            currentValueNum = 0;
            SetLevel(0);
            SetProgress(0, ShardManager.Instance.GetNextCardLevel(type, rarity, 0).shards, true, false);
            ShowUpgradeArrow(false);
            if (newItemNotification != null)
            {
                NGUITools.SetActive(newItemNotification, true);
            }
            return;
        }

        SetLevel(shardData.Level);
        if (ShardManager.Instance.ItemIsMaxLevel(shardData))
        {
            SetMaxProgress();
        }
        else
        {
            SetProgress(shardData.Shards, ShardManager.Instance.ShardsNeededForUpgrade(shardData), (shardData.Level <= 0), animate);
        }
        // Unlike the level-based overload, this arrow check passes no shard count.
        ShowUpgradeArrow(ShardManager.Instance.UpgradeAvailable(type, shardData.Id));
    }

    /// <summary>
    /// upgradeFxShowing limits the animator trigger to one firing. The notification and nav refresh
    /// still run on every call, including each animation frame where the counter has reached full.
    /// </summary>
    private void ShowUpgradeOrUnlock(bool isLocked)
    {
        if (!upgradeFxShowing && progressFxAnimator != null)
        {
            // Clears the label so the effect takes the place of the "MORE TO" text.
            progressLabel.text = string.Empty;
            progressFxAnimator.SetTrigger(isLocked ? "ShowUnlock" : "ShowUpgrade");
            upgradeFxShowing = true;
        }

        ShardManager.Instance.AddNotification(m_currentCardType, m_currentId);
        AddUnlockOrUpgradeNotifToBottomNav();
    }

    private void SetProgress(int num, int fullNum, bool locked, bool animate = false)
    {
        if (animate)
        {
            StartCoroutine(AnimateProgress(currentValueNum, num, fullNum, locked));
        }
        else
        {
            currentValueNum = num;
            // The glow shows only when the bar is full and not empty: num >= fullNum and num > 0.
            NGUITools.SetActive(progressPillGlow.gameObject, currentValueNum > 0 && !(currentValueNum < fullNum));

            if (currentValueNum >= fullNum)
            {
                ShowUpgradeOrUnlock(locked);
            }
            else
            {
                progressLabel.text = string.Format("{0} MORE TO {1}", fullNum - currentValueNum, locked ? "UNLOCK" : "UPGRADE");
            }

            // Avoids dividing by a zero target; for example, 3 of 4 gives 0.75.
            progressBar.value = fullNum > 0 ? ((float)currentValueNum / (float)fullNum) : 0.0f;
        }
    }

    private void AddUnlockOrUpgradeNotifToBottomNav()
    {
        BottomNav.RefreshUpgradeNotifications();
    }

    /// <summary>
    /// Counts from start up to end, clamped to full. If start is already full, it goes straight to
    /// the effect.
    /// </summary>
    private IEnumerator AnimateProgress(int start, int end, int full, bool locked)
    {
        if (start >= full)
        {
            ShowUpgradeOrUnlock(locked);
            yield break;
        }

        end = end > full ? full : end;

        int diff = start > end ? 0 : end - start;
        float startFloat = start;
        float endFloat = end;
        float progValStart = startFloat/ full;
        float progValEnd = endFloat / full;
        int counter = start;

        // Allows 0.1 s per shard, capped at half a second. For example, a gain of 3 takes 0.3 s
        // and a gain of 8 takes 0.5 s.
        float totalTime = diff > 5 ? 0.5f : diff * 0.1f;
        float elapsedTime = 0f;

        while (elapsedTime <= totalTime )
        {
            progressBar.value = Mathf.Lerp(progValStart, progValEnd, elapsedTime/totalTime);

            counter = Mathf.FloorToInt(Mathf.Lerp(startFloat,endFloat,elapsedTime / totalTime));

            if (counter >= full)
            {
                ShowUpgradeOrUnlock(locked);
            }
            else
            {
                progressLabel.text = string.Format("{0} MORE TO {1}", full - counter, locked ? "UNLOCK" : "UPGRADE");
            }
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // After the loop, the bar and label snap to the exact end values, because the last lerp
        // step can stop short of them.
        progressBar.value = progValEnd;
        if (end >= full)
        {
            ShowUpgradeOrUnlock(locked);
            NGUITools.SetActive(progressPillGlow.gameObject, true);
        }
        else
        {
            progressLabel.text = string.Format("{0} MORE TO {1}", full - end, locked ? "UNLOCK" : "UPGRADE");
            NGUITools.SetActive(progressPillGlow.gameObject, false);
        }
    }

    /// <summary>
    /// Tweens the bar linearly between two fractions over time seconds, then snaps it to end.
    /// </summary>
    private IEnumerator AnimateProgressBar(float start, float end, float time)
    {
        float elapsedTime = 0f;
        while (elapsedTime <= time)
        {
            progressBar.value = Mathf.Lerp(start, end, elapsedTime / time);

            elapsedTime += Time.deltaTime;
            yield return null;
        }
        progressBar.value = end;
    }

    private void SetLevel(int level)
    {
        // Level 0 shows the lock icon in place of the level text.
        if (level == 0)
        {
            NGUITools.SetActive(lockIcon.gameObject, true);
            NGUITools.SetActive(levelLabel.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(lockIcon.gameObject, false);
            NGUITools.SetActive(levelLabel.gameObject, true);
            levelLabel.text = string.Format("LEVEL {0}", level);
        }
    }

    private void ShowUpgradeArrow(bool show)
    {
        NGUITools.SetActive(upgradeArrow.gameObject, show);
    }

    protected void SetMaxProgress()
    {
        progressLabel.text = "MAX";
        progressBar.value = 1f;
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

    /// <summary>
    /// Skipping the reveal also hides the new-item badge that SetLevelInfo may have shown.
    /// </summary>
    public override void SetSkipped()
    {
        base.SetSkipped();

        if (newItemNotification != null)
        {
            NGUITools.SetActive(newItemNotification, false);
        }
    }
}
