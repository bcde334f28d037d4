/*
 * Builds a toggle list of players by cloning a template item for each player, ordered by Id, with
 * the active user's current player toggled on. After a short delay, CleanUp centres the grid on
 * that item and subscribes to every item's selection event, so choices then reach outside
 * listeners through OnItemChange.
 */
using System;
using System.Collections.Generic;
using ObjectPersistence;
using UnityEngine;

public class PlayerSelectList : MonoBehaviour
{
    public UIGrid listGrid;
    public GameObject listItemTemplate;

    private List<Player> all_players;
    private List<PlayerSelectListItem> all_items;
    private Transform centerTarget;

    public event Action<Player> OnItemChange;

    public void SetPlayerList(List<Player> players)
    {
        all_players = players;

        // Items from an earlier call are destroyed first, so a repeated call rebuilds the list
        // rather than appending to it.
        if (all_items != null) {
            foreach (PlayerSelectListItem item in all_items) {
                DestroyImmediate(item.gameObject);
            }
        }

        all_items = new List<PlayerSelectListItem>();
        // Sorts the caller's own list in place, ascending by Id.
        all_players.Sort((a, b) => a.Id < b.Id ? -1 : 1);

        foreach (Player player in all_players) {
            GameObject item = NGUITools.AddChild(listGrid.gameObject, listItemTemplate);
            PlayerSelectListItem select_item = item.GetComponent<PlayerSelectListItem>();
            select_item.SetLabel(player);
            all_items.Add(select_item);
            // Each clone is switched on here because the template is switched off after the loop,
            // so a later rebuild copies an inactive template.
            select_item.gameObject.SetActive(true);

            if (player.Id == DatabaseManager.ActiveUser.PlayerUsed) {
                item.GetComponent<UIToggle>().value = true;
                centerTarget = item.transform;
            } else {
                item.GetComponent<UIToggle>().value = false;
            }
        }

        listItemTemplate.SetActive(false);
        listGrid.Reposition();
        listGrid.repositionNow = true;
        // Until CleanUp runs, no item has a handler attached, so a selection raised in the first
        // quarter second reaches no listener; centring likewise happens only after the grid has
        // been repositioned.
        Invoke("CleanUp", 0.25f); 
    }

    private void HandleItemSelected(Player player)
    {
        if (OnItemChange != null) {
            OnItemChange(player);
        }
    }

    private void CleanUp()
    {
        if (this.centerTarget != null) {
            listGrid.GetComponent<UICenterOnChild>().CenterOn(this.centerTarget, false);
        }

        foreach (PlayerSelectListItem item in all_items) {
            item.OnItemSelected += this.HandleItemSelected;
        }
    }

    public void OnValueChanged()
    {
    }
}
