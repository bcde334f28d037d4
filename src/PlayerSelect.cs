/*
 * Shows the player selection screen with either all available players or one year's players.
 * Static deeplink values choose which list to show and which player's info opens. The entry
 * methods set those values before ShowScreen, and OnShow reads them and then resets them.
 */
using System.Collections.Generic;
using ObjectPersistence;
using UnityEngine;

public class PlayerSelect : ScreenBase
{
    private const string SCREEN_NAME = "PlayerSelect";

    [SerializeField] private PlayerSelectList playerList;
    [SerializeField] private PlayerInfoPopup infoPopup;
    [SerializeField] private UILabel titleLabel;

    private static int deeplinkPlayerId = -1;
    private static int deeplinkYear = -1;

    public static void ShowPlayerSelect()
    {
        // A value of -1 means no deeplink; the values are set before ShowScreen so that OnShow can
        // see them.
        deeplinkPlayerId = -1;
        deeplinkYear = -1;
        ScreenManager.ShowScreen(SCREEN_NAME, false);
    }

    public static void PlayerDeeplink(int playerId)
    {
        deeplinkPlayerId = playerId;
        deeplinkYear = -1;
        ScreenManager.ShowScreen(SCREEN_NAME, false);
    }

    public static void YearDeeplink(int year)
    {
        deeplinkPlayerId = -1;
        deeplinkYear = year;
        ScreenManager.ShowScreen(SCREEN_NAME, false);
    }

    public override void OnAwake()
    {
        base.OnAwake();

        // Picking a list item opens the info popup, and a player change in the popup comes back to
        // HandlePlayerChange.
        playerList.OnItemChange += infoPopup.Show;
        infoPopup.OnPlayerChange += HandlePlayerChange;
    }

    protected override void OnShow()
    {
        base.OnShow();

        // A year of 0 or more limits the list to that year's active players.
        List<Player> players = deeplinkYear >= 0
            ? DatabaseManager.PlayerDb.GetActivePlayersByYear(deeplinkYear)
            : DatabaseManager.PlayerDb.GetAllAvailablePlayers();
        titleLabel.text = deeplinkYear >= 0 ? string.Format("{0} PLAYERS", deeplinkYear) : "PLAYERS";
        playerList.SetPlayerList(players);

        // Opens the deeplinked player if one is set, or else the user's current player; nothing
        // opens when the lookup returns null.
        Player shown = DatabaseManager.PlayerDb.GetPlayer(deeplinkPlayerId >= 0 ? deeplinkPlayerId : DatabaseManager.ActiveUser.PlayerUsed);
        if (shown != null)
        {
            infoPopup.Show(shown);
        }

        // Cleared so that a later plain show falls back to the defaults.
        deeplinkPlayerId = -1;
        deeplinkYear = -1;
    }

    private void HandlePlayerChange(Player player)
    {
        BottomNav.RefreshUpgradeNotifications();
        // During that onboarding step, picking a player moves the flow forward.
        if (OnboardingFlowManager.Instance.IsInState(Inventory.TutorialState.PlayerSelectable))
        {
            OnboardingFlowManager.Instance.PlayerSelected();
        }
    }

    public void OnBackClicked()
    {
        ScreenManager.ShowScreen("PlayerHub", false);
    }
}
