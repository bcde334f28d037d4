/*
 * Builds one group of player cards in a grid, one card for each player. It forwards card clicks to
 * the pregame preview and reports the space the cards take up, centred on the group's origin.
 */
using System.Collections.Generic;
using ObjectPersistence;
using UnityEngine;

public class PlayerYearGroup : MonoBehaviour
{
    [SerializeField] private UIGrid cardGrid;
    [SerializeField] private GameObject cardPrefab;

    private readonly List<PlayerSelectCard> cards = new List<PlayerSelectCard>();

    public void BuildYearCards(List<Player> players)
    {
        // Cards are appended to the existing list; earlier cards are not removed.
        foreach (Player player in players)
        {
            GameObject go = NGUITools.AddChild(cardGrid.gameObject, cardPrefab);
            PlayerSelectCard card = go.GetComponent<PlayerSelectCard>();
            card.BuildCardFromPlayerData(player);
            card.OnCardClick += HandleCardClick;
            cards.Add(card);
        }
        cardGrid.Reposition();
    }

    public void RefreshCards()
    {
        foreach (PlayerSelectCard card in cards)
        {
            card.Refresh();
        }
    }

    // left, bottom, right, top of the cards in the group's space
    public Vector4 CardBounds()
    {
        // Treats the cards as one row: 4 cards with cell size 100 by 150 give (-200, -75, 200,
        // 75).
        float width = cards.Count * cardGrid.cellWidth;
        float height = cardGrid.cellHeight;
        return new Vector4(-width / 2f, -height / 2f, width / 2f, height / 2f);
    }

    public void SetInitialPosition(Vector3 position, float scale)
    {
        transform.localPosition = position;
        transform.localScale = Vector3.one * scale;
    }

    private void HandleCardClick(Player player)
    {
        PregameUI.Instance.ShowPlayerPreviewState(player);
    }
}
