/*
 * Base for leaderboard row components: each holds one record, and subclasses highlight the current
 * user's row, by default in a cyan-blue color.
 */
using CYVERA.Network;
using UnityEngine;

public abstract class ILeaderboardResultRow : MonoBehaviour
{
    [SerializeField]
    protected Color m_userColor = new Color(0f, 0.7764706f, 1f);

    protected LeaderboardRecord record;

    public abstract LeaderboardRecord Record { get; set; }

    public abstract void SetCurrentUser();
}
