/*
 * Fills the player-select bottom bar from the active user's saved choices: the current player
 * card, the three equipment cards, and the passive and active consumable slots. The active slot's
 * look depends on how many consumable slots are unlocked. ShowCurrentInfo redraws everything and
 * then re-enables all five buttons, so callers that want them locked must call DisableEquipment
 * after it. UnlockActiveConsumableButton switches only the active slot to its unlocked look.
 */
using UnityEngine;

public class PlayerSelectBottomBar : MonoBehaviour
{
    [SerializeField]
    private PlayerSelectCard currentPlayerCard;
    [SerializeField]
    private PlayerSelectEquipmentCard currentBatCard;
    [SerializeField]
    private PlayerSelectEquipmentCard currentGloveCard;
    [SerializeField]
    private PlayerSelectEquipmentCard currentCleatCard;

    [Header("Consumables")]
    [SerializeField]
    private ConsumableItemWidget passiveWidget;
    [SerializeField]
    private ConsumableItemWidget activeWidget;
    [SerializeField]
    private UISprite activeCardSprite;
    [SerializeField]
    private UILabel activeCardLabel;
    [SerializeField]
    private UISprite activeCardLock;

    [Header("Button Disablers")]
    [SerializeField]
    private PlayerSelectButtonDisabler batDisabler;
    [SerializeField]
    private PlayerSelectButtonDisabler gloveDisabler;
    [SerializeField]
    private PlayerSelectButtonDisabler cleatDisabler;
    [SerializeField]
    private PlayerSelectButtonDisabler passiveDisabler;
    [SerializeField]
    private PlayerSelectButtonDisabler activeDisabler;

    public void ShowCurrentInfo()
    {
        currentPlayerCard.BuildCardFromPlayerData(DatabaseManager.PlayerDb.GetPlayer(DatabaseManager.ActiveUser.PlayerUsed));

        // EquipmentUsed is indexed by the equipment type enum cast to int, one entry each for bat,
        // glove and cleat; the card shows zero stats when it is given a null item.
        currentBatCard.SetEquipmentInfo(DatabaseManager.EquipmentDb.GetBat(DatabaseManager.ActiveUser.EquipmentUsed[(int)ObjectPersistence.EquipmentStore.eEquipmentType.Bat]));
        currentGloveCard.SetEquipmentInfo(DatabaseManager.EquipmentDb.GetGlove(DatabaseManager.ActiveUser.EquipmentUsed[(int)ObjectPersistence.EquipmentStore.eEquipmentType.Glove]));
        currentCleatCard.SetEquipmentInfo(DatabaseManager.EquipmentDb.GetCleat(DatabaseManager.ActiveUser.EquipmentUsed[(int)ObjectPersistence.EquipmentStore.eEquipmentType.Cleat]));

        // The passive widget is hidden when no passive consumable is selected, so it never shows
        // stale data.
        if (DatabaseManager.ActiveUser.PassiveConsumableUsed != null)
        {
            passiveWidget.SetData(DatabaseManager.ActiveUser.PassiveConsumableUsed);
            NGUITools.SetActive(passiveWidget.gameObject, true);

        }
        else
        {
            NGUITools.SetActive(passiveWidget.gameObject, false);
        }

        var colorSettings = GetComponent<ColorSettings>();

        // One unlocked slot or fewer means only the passive slot is usable: the active card takes
        // the locked colors, its lock icon shows, and its widget is hidden even if an active
        // consumable is saved.
        if (DatabaseManager.ActiveUser.ConsumableSlotsUnlocked <= 1)
        {
            activeCardSprite.color = colorSettings.GetColorByName("ConsumableLocked");
            activeCardLabel.color = colorSettings.GetColorByName("ConsumableLabelLocked");

            NGUITools.SetActive(activeCardLock.gameObject, true);
            NGUITools.SetActive(activeWidget.gameObject, false);
        }
        else
        {
            activeCardSprite.color = colorSettings.GetColorByName("ConsumableUnlocked");
            activeCardLabel.color = colorSettings.GetColorByName("ConsumableLabelUnlocked");

            NGUITools.SetActive(activeCardLock.gameObject, false);

            if (DatabaseManager.ActiveUser.ActiveConsumableUsed != null)
            {
                activeWidget.SetData(DatabaseManager.ActiveUser.ActiveConsumableUsed);
                NGUITools.SetActive(activeWidget.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(activeWidget.gameObject, false);
            }
        }

        // Runs last, so every button becomes clickable after each redraw;
        // PlayerSelectState.BuildState calls DisableEquipment after this when its tutorial stage
        // needs the buttons locked.
        EnableEquipment();
    }

    /// <summary>
    /// Applies the same unlocked look as ShowCurrentInfo's else branch, and also sets the
    /// UIButton's defaultColor so the button's resting tint matches the unlocked color.
    /// </summary>
    public void UnlockActiveConsumableButton()
    {
        var colorSettings = GetComponent<ColorSettings>();

        activeCardSprite.color = colorSettings.GetColorByName("ConsumableUnlocked");
        activeCardSprite.GetComponent<UIButton>().defaultColor = colorSettings.GetColorByName ("ConsumableUnlocked");
        activeCardLabel.color = colorSettings.GetColorByName("ConsumableLabelUnlocked");

        NGUITools.SetActive(activeCardLock.gameObject, false);

        if (DatabaseManager.ActiveUser.ActiveConsumableUsed != null)
        {
            activeWidget.SetData(DatabaseManager.ActiveUser.ActiveConsumableUsed);
            NGUITools.SetActive(activeWidget.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(activeWidget.gameObject, false);
        }
    }

    /// <summary>
    /// Locks all five buttons through their disablers: each shows its overlay and stops accepting
    /// clicks.
    /// </summary>
    public void DisableEquipment()
    {
        batDisabler.Disable();
        gloveDisabler.Disable();
        cleatDisabler.Disable();
        passiveDisabler.Disable();
        activeDisabler.Disable();

    }

    public void EnableEquipment()
    {
        batDisabler.Enable();
        gloveDisabler.Enable();
        cleatDisabler.Enable();
        passiveDisabler.Enable();
        activeDisabler.Enable();
    }
}
