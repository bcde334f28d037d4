/*
 * Fills one leaderboard row's labels from a LeaderboardRecord and can recolour the whole row to
 * mark the current user, using the m_userColor and record members inherited from the
 * ILeaderboardResultRow base type.
 */
using CYVERA.Network;
using UnityEngine;

public class LeaderboardResultRow : ILeaderboardResultRow {

    public UILabel rankLabel;

    public UILabel usernameLabel;

    public UILabel winsLabel;

    public UILabel mostHrsLabel;

    public UILabel hrStreakLabel;

    public UILabel longestHrLabel;

    /// <summary>
    /// Gives all six labels, the rank label included, the inherited user colour; nothing here sets
    /// the colours back.
    /// </summary>
    public override void SetCurrentUser()
    {
        rankLabel.color = m_userColor;
        usernameLabel.color = m_userColor;
        winsLabel.color = m_userColor;
        mostHrsLabel.color = m_userColor;
        hrStreakLabel.color = m_userColor;
        longestHrLabel.color = m_userColor;
    }

    public override LeaderboardRecord Record
    {
        get { return record; }
        // Keeps the record, then writes the name, wins, best HR total, best streak and rounded
        // best distance into their labels; the rank label's text is not written here.
        set {
            record = value;

            usernameLabel.text = record.PlayerName;
            winsLabel.text = record.Wins.ToString();
            mostHrsLabel.text = record.BestHrTotal.ToString();
            hrStreakLabel.text = record.BestHrStreak.ToString();
            longestHrLabel.text = Hud.RoundDistance(record.BestHrDistance).ToString();
        }
    }

}
