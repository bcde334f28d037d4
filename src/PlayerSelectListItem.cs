/*
 * One list entry that shows a player's Id, name and year string, and raises OnItemSelected with
 * that player when its toggle is switched on.
 */
using System;
using ObjectPersistence;
using UnityEngine;

public class PlayerSelectListItem : MonoBehaviour
{
    public UILabel label;
    Player playerData;

    /*
     * Events
     */
    public event Action<Player> OnItemSelected;

    /* 
     * Interface
     */
    public void SetLabel(Player player)
    {
        this.playerData = player;
        this.label.text = string.Format("{0}: {1} ({2})", player.Id, player.Name, player.YearString);
    }

    /* 
     * UI Events
     */
    public void HandleSelect()
    {
        // Raises only while the toggle is on, so switching an item off raises nothing.
        if (GetComponent<UIToggle>().value && OnItemSelected != null) {
            OnItemSelected(playerData);
        }
    }
}
