/*
 * Pregame state that previews either a player or a piece of equipment with its card, name and
 * description, keeping exactly one of the two shown fields set. EquipClick makes an owned
 * previewed item the user's choice, saves, and moves to player select. Rebuild redraws the visible
 * card from the stored item.
 */
using ObjectPersistence;
using UnityEngine;

public class ItemPreviewState : PregameUIState
{
    [SerializeField] private PlayerButtonCard playerCard;
    [SerializeField] private EquipmentCard equipmentCard;
    [SerializeField] private UILabel nameLabel;
    [SerializeField] private UILabel descriptionLabel;

    private Player shownPlayer;
    private IEquipment shownEquipment;

    public void ShowPlayerCard(Player player)
    {
        // Clearing the other field makes EquipClick and Rebuild act on the player only.
        shownPlayer = player;
        shownEquipment = null;
        playerCard.SetPlayerData(player);
        NGUITools.SetActive(playerCard.gameObject, true);
        NGUITools.SetActive(equipmentCard.gameObject, false);
        nameLabel.text = player.Name.ToUpper();
        descriptionLabel.text = player.Description;
        ShowState();
    }

    public void ShowItemCard(IEquipment equipment)
    {
        shownPlayer = null;
        // Clearing the player makes EquipClick and Rebuild act on the equipment only.
        shownEquipment = equipment;
        equipmentCard.SetEquipmentData(equipment);
        NGUITools.SetActive(playerCard.gameObject, false);
        NGUITools.SetActive(equipmentCard.gameObject, true);
        nameLabel.text = equipment.Name.ToUpper();
        descriptionLabel.text = equipment.Description;
    }

    // The previewed player or gear, when owned, is the one the user plays with; player select shows it.
    public void EquipClick()
    {
        // A player counts only when owned; if neither the player nor the equipment is owned, the
        // method returns without saving or leaving this state.
        if (shownPlayer != null && DatabaseManager.ActiveUser.OwnsPlayer(shownPlayer.Id))
        {
            DatabaseManager.ActiveUser.PlayerUsed = shownPlayer.Id;
        }
        else if (shownEquipment != null && DatabaseManager.ActiveUser.OwnsEquipment(shownEquipment))
        {
            DatabaseManager.ActiveUser.SetEquipment(shownEquipment);
        }
        else
        {
            return;
        }
        // The choice is saved before player select is shown.
        DatabaseManager.UserDb.SaveList();
        PregameUI.Instance.ShowPlayerSelectState();
    }

    /// <summary>
    /// Only the card is redrawn; the name and description labels keep their text.
    /// </summary>
    public override void Rebuild()
    {
        if (shownPlayer != null)
        {
            playerCard.SetPlayerData(shownPlayer);
        }
        else if (shownEquipment != null)
        {
            equipmentCard.SetEquipmentData(shownEquipment);
        }
    }
}
