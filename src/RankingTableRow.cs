/*
 * Displays one tournament standing: the place, the nickname run through the banned-word filter,
 * the home-run total and two mileage figures. The row is highlighted when it belongs to the
 * signed-in user.
 */
using UnityEngine;
using CYVERA.Network;

public class RankingTableRow : MonoBehaviour
{
    [SerializeField]
    private UILabel position;
    [SerializeField]
    private UILabel playerName;
    [SerializeField]
    private UILabel hrTotal;
    [SerializeField]
    private UILabel avgDistance;
    [SerializeField]
    private UILabel totalDistance;
    [SerializeField]
    private UISprite background;

    [SerializeField]
    private Color activeBGColor = new Color32(204, 185, 131, 255);
    [SerializeField]
    private Color activeTextColor = new Color32(204, 185, 131, 255);

    public bool IsLocalPlayer { get; set; }

    public void SetPlayerData(TournamentPlayer player)
    {
        position.text = Utilities.ToOrdinal(player.CurrentPlace);
        playerName.text = DatabaseManager.BannedWords.wordData.ScrubWord(player.CYVERANickname);
        hrTotal.text = player.TotalHomeRuns.ToString("N0");
        // "N2" keeps two decimals, so 12.5 miles reads "12.50mi".
        avgDistance.text = string.Format("{0}mi", player.AverageDistanceInMiles.ToString("N2"));
        totalDistance.text = string.Format("{0}mi", player.TotalDistanceInMiles.ToString("N2"));

        // Only the local player's row is recoloured and flagged; other rows keep the prefab's
        // colours, and IsLocalPlayer stays false because RankingBox instantiates a fresh row for
        // each player.
        if (player.PlayerId == DerbyNetwork.Instance.User.ID)
        {
            IsLocalPlayer = true;
            background.color = activeBGColor;
            position.color = activeTextColor;
            playerName.color = activeTextColor;
            hrTotal.color = activeTextColor;
            avgDistance.color = activeTextColor;
            totalDistance.color = activeTextColor;
        }
    }
}
