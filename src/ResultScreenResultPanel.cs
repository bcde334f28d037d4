/*
 * Shows a finished head-to-head game: both players' info and results, a winner animation whose end
 * raises the panel's completion event, and a reminder notification for the tournament's end. It
 * then adds the local player's home-run total to season progress, unless that game id was already
 * collected.
 */
using UnityEngine;
using CYVERA.Network;

public class ResultScreenResultPanel : ResultScreenPanel
{
    [SerializeField]
    private MessageAnimationTrigger animTrigger;

    [Header("Local Player")]
    [SerializeField]
    private MPGamePlayerInfoPanel localPlayerPanel;
    [SerializeField]
    private HeadToHeadPlayerResultPanel localPlayerResults;

    [Header("Opponent Player")]
    [SerializeField]
    private MPGamePlayerInfoPanel opponentPlayerPanel;
    [SerializeField]
    private HeadToHeadPlayerResultPanel opponentPlayerResults;

    public void ShowResults(HeadToHeadGame game)
    {
        localPlayerPanel.SetLocalPlayerInfo();
        localPlayerResults.SetPlayerData(game.GetLocalPlayer());

        opponentPlayerPanel.SetPlayerInfo(game.GetOpponentPlayer());
        opponentPlayerResults.SetPlayerData(game.GetOpponentPlayer());

        //schedule notification for when the tourney ends
        CYVERA.Network.Tournament tourney = TournamentDataManager.Instance.CurrentTournamentData;
        // Clearing any notification at the same fire date first keeps repeated results from
        // stacking reminders.
        NotificationsManager.ClearEventNotificationByFireDate(tourney.DateEnd);
        NotificationsManager.CreateEventNotification(tourney.DateEnd, "Your tournament reward is ready to collect!");

        // FirePanelComplete is the animation callback, so the continue button waits for the winner
        // animation.
        animTrigger.TriggerAnimation(game.LocalPlayerVictory() ? "IsLocalPlayerWinner" : "IsOpponentWinner", FirePanelComplete);

        // A game already collected shows an error and adds no progress; the animation above still
        // plays.
        if (DatabaseManager.ActiveUser.GameHasBeenCollected(game.id))
        {
            //error collecting duplicate tournament game
            ModalPopup popup = PopupFactory.CreateModalErrorPopup("An error has occurred. Please restart the app.", PopupButtons.OK);
            popup.GetResult((PopupResult result) =>
            {
                popup.Close();
            });
        }
        else 
        {
            DatabaseManager.ActiveUser.TryAddSeasonProgress(game.GetLocalPlayer().hr_total, game.id);
        }
    }
}
