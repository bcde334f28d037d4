/*
 * Builds the scrolling stadium list. Unowned stadiums on sale come first, each group ordered by
 * Order, and each stadium gets a StadiumEntry tile created once per Id and reused on later builds.
 * It counts the stadiums the user has active and publishes the owned text through the static
 * CurrentOwnedText, which StadiumPreviewState reads. Tile clicks go to PregameUI.ShowStadium.
 */
using System.Collections.Generic;
using UnityEngine;

public class StadiumSelectState : PregameUIState
{
    // Labels
    [Header("Labels")]
    [SerializeField]
    private UILabel modeLabel;

    [SerializeField]
    private UILabel ownedLabel;

    // Scrolling List
    [Header("Scrolling List")]
    [SerializeField]
    private UIScrollView stadiumEntryScrollParent;

    [SerializeField]
    private GameObject stadiumEntryPrefab;

    /// <summary>
    /// Tiles are keyed by stadium Id and never removed, so a rebuild reuses them and OnClick is
    /// subscribed only at creation, which keeps handlers from doubling.
    /// </summary>
    private Dictionary<int, StadiumEntry> stadiumEntries = new Dictionary<int, StadiumEntry>();

    private const string OWNED_TEMPLATE_TEXT = "[FFFFFF]{0}[-] [656565]OF[-] [FFFFFF]{1}[-] [656565]OWNED[-]";

    private const string ARCADE = "ARCADE";
    private const string DERBY = "DERBY";

    public static string CurrentOwnedText = string.Empty;

    public override void Rebuild()
    {
        BuildState();
    }

    public void BuildState()
    {
        // Reset Scroll
        stadiumEntryScrollParent.ResetPosition();

        // Set Gamemode Label
        modeLabel.text = GameMode.GetGameMode() == eGameMode.Arcade ? ARCADE : DERBY;

        // Sort list of stadium datas
        int stadiumsOwned = 0;

        List<ObjectPersistence.StadiumDBData> stadiums = new List<ObjectPersistence.StadiumDBData>(DatabaseManager.StadiumDB.Stadiums);

        List<ObjectPersistence.StadiumDBData> saleStadiums = new List<ObjectPersistence.StadiumDBData>();
        List<ObjectPersistence.StadiumDBData> normalStadiums = new List<ObjectPersistence.StadiumDBData>();

        for (int s = 0; s < stadiums.Count; s++)
        {
            // A stadium joins the sale group only when LTOActive is set and its Id is not in
            // StadiumsOwned; every other stadium is normal.
            if(stadiums[s].LTOActive && !DatabaseManager.ActiveUser.StadiumsOwned.Contains(stadiums[s].Id))
            {
                saleStadiums.Add(stadiums[s]);
            }
            else
            {
                normalStadiums.Add(stadiums[s]);
            }
        }

        // sort by order
        saleStadiums.Sort(delegate(ObjectPersistence.StadiumDBData a, ObjectPersistence.StadiumDBData b)
        {
            // Sorts ascending by Order, e.g. 3, 1, 2 become 1, 2, 3; List.Sort is not stable, so
            // ties may come out in any order.
            if (a.Order > b.Order) return 1;
            if (a.Order < b.Order) return -1;
            return 0;
        });

        normalStadiums.Sort(delegate(ObjectPersistence.StadiumDBData a, ObjectPersistence.StadiumDBData b)
        {
            if (a.Order > b.Order) return 1;
            if (a.Order < b.Order) return -1;
            return 0;
        });

        // combine lists to get ordered list
        List<ObjectPersistence.StadiumDBData> stadiumList = new List<ObjectPersistence.StadiumDBData>(saleStadiums);
        // Sale stadiums sit ahead of every normal one, whatever their Order.
        stadiumList.AddRange(normalStadiums);

        // Add Entries to Scroll
        for (int i = 0; i < stadiumList.Count; i++)
        {
            // The tile's owned state and the owned count both come from HasStadiumActive.
            bool owned = DatabaseManager.ActiveUser.HasStadiumActive(stadiumList[i].Id);
            if (owned)
            {
                ++stadiumsOwned;
            }

            StadiumEntry entry;

            if (stadiumEntries.ContainsKey(stadiumList[i].Id))
            {
                entry = stadiumEntries[stadiumList[i].Id];
            }
            else
            {
                GameObject newObj = NGUITools.AddChild(stadiumEntryScrollParent.gameObject, stadiumEntryPrefab);
                entry = newObj.GetComponent<StadiumEntry>();
                entry.OnClick += OnStadiumEntryClicked;

                stadiumEntries.Add(stadiumList[i].Id, entry);
            }

            // Every tile is rebuilt with current data, so price, sale and owned state refresh on
            // each BuildState.
            entry.BuildEntry(stadiumList[i], owned);
        }

        // Reposition grid
        stadiumEntryScrollParent.GetComponent<UIGrid>().Reposition();

        // The total is the full stadium count, e.g. 3 active out of 12 fills the template as 3 OF
        // 12 OWNED.
        CurrentOwnedText = string.Format(OWNED_TEMPLATE_TEXT, stadiumsOwned, DatabaseManager.StadiumDB.Stadiums.Count);
        ownedLabel.text = CurrentOwnedText;

        // Hacky but necessary fix, since NGUI is iffy when dealing with grid items
        Invoke("ResetScrollPosition", 0);
    }

    /// <summary>
    /// BuildState runs this by name through Invoke with zero delay, so the second reset comes after
    /// the grid reposition rather than during BuildState; renaming it breaks that call.
    /// </summary>
    private void ResetScrollPosition()
    {
        stadiumEntryScrollParent.ResetPosition();
    }

    private void OnStadiumEntryClicked(ObjectPersistence.StadiumDBData stadiumData)
    {
        Debug.Log("OnStadiumEntryClicked: " + stadiumData.Name);

        PregameUI.Instance.ShowStadium(stadiumData);
    }
}
