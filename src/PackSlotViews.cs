/*
 * Owns the array of PackSlot widgets and keeps them in step with RewardManager's timed packs.
 * Awake subscribes to each slot's click and sets up each slot from the pack at the same index;
 * Refresh repeats only the setup. Clicks go on to RewardManager unless the onboarding tutorial has
 * not yet reached ReadyForBattle.
 */
using UnityEngine;

public class PackSlotViews : MonoBehaviour
{
    [SerializeField] private PackSlot[] slots;
    [SerializeField] private PackUnlockPopup packUnlockPopup;


    public void Awake()
    {
        SetupSlots();
    }

    #region Slot Handling


    private void SetupSlots()
    {
        foreach (var slot in slots)
        {
            slot.OnSlotClick += HandleSlotClick;
        }

        // Packs and slots pair by index; packs beyond the slot count or at null slots are skipped,
        // and slots beyond the pack count are left as they were.
        for (int i = 0; i < RewardManager.Instance.TimedPacks.Length; i++)
        {
            if (i >= slots.Length || slots[i] == null)
            {
                continue;
            }

            slots[i].Setup(RewardManager.Instance.TimedPacks[i]);
        }
    }

    /// <summary>
    /// Does not resubscribe, so click handlers are not added twice.
    /// </summary>
    public void Refresh()
    {
        for (int i = 0; i < RewardManager.Instance.TimedPacks.Length; i++)
        {
            if (i >= slots.Length || slots[i] == null)
            {
                continue;
            }

            slots[i].Setup(RewardManager.Instance.TimedPacks[i]);
        }
    }

    public void ShowPackUnlockPopup(PackReward pack)
    {
        packUnlockPopup.ShowPack(pack);
    }

    public void AddReward(PackReward pack)
    {
        // Placement follows the pack's own slot index; an out-of-range index is ignored.
        if (pack.packSlotIndex < 0 || pack.packSlotIndex >= slots.Length)
        {
            return;
        }

        slots[pack.packSlotIndex].AddPackReward(pack);
    }

    public void ClearSlotAtIndex(int index)
    {
        if (index >= 0 && index < slots.Length && slots[index] != null)
        {
            slots[index].ClearPackRewardData();
        }
    }

    /// <summary>
    /// slotIndex may be -1 for an empty slot and is passed on unchanged.
    /// </summary>
    public void HandleSlotClick(int slotIndex)
    {
        if (TutorialCheck())
        {
            RewardManager.Instance.HandleSlotClick(slotIndex);
        }
    }

    private bool TutorialCheck()
    {
        // Relies on the enum's declared order: any tutorial state before ReadyForBattle swallows
        // the click and repeats the last tutorial message instead.
        if(OnboardingFlowManager.Instance.IsInTutorialMode && (OnboardingFlowManager.Instance.TutorialState < OnboardingFlowState.ReadyForBattle))
        {
            OnboardingFlowManager.Instance.FireLastMessage();
            return false;
        }

        return true;
    }

    #endregion
}
