/*
 * Fills a tournament tier panel: a scrolling table of at most maxTierRows player rows, the tier's
 * title, number and rank range, and its card-pack prize. BuildTier clears the old rows and picks a
 * window of the player list that holds the local player. It then instantiates a RankingTableRow
 * for each player in that window and remembers the local player's row. The deferred
 * RepositionScroller then lays out the grid and centres the view on that row.
 */
using System.Collections.Generic;
using UnityEngine;
using CYVERA.Network;
using ObjectPersistence;

public class RankingBox : MonoBehaviour
{
    [SerializeField]
    private UILabel tierName;
    [SerializeField]
    private UILabel tierNumber;
    [SerializeField]
    private UILabel playerRankingNumbers;
    [SerializeField]
    private int maxTierRows = 50;

    [Header("Prize")]
    [SerializeField]
    private CardPack prizePack;
    [SerializeField]
    private GameObject prizeNumBox;
    [SerializeField]
    private UILabel prizeNumLabel;
    [SerializeField]
    private UILabel prizeNameLabel;
    

    [Header("Table")]
    [SerializeField]
    private GameObject rowPrefab;
    [SerializeField]
    private UIGrid tableParent;
    [SerializeField]
    private UIScrollView scroller;
    /// <summary>
    /// Row of the local player from the latest BuildTier; RepositionScroller centres on it once and
    /// then clears it.
    /// </summary>
    private Transform localPlayerScrollTo = null;

    public void BuildTier(Tournament tourney, List<TournamentPlayer> players,
        TournamentPlayer.RewardTier currentTier)
    {
        scroller.ResetPosition();
        ClearTableRows();

        // The window defaults to the first maxTierRows players and moves only when the local
        // player is beyond it. With 50 rows and 200 players: index 10 keeps 0–49; index 180, past
        // 150, gives the last 50 (150–199); index 100 gives 95–144, leaving five players above the
        // local player.
        int playerIndexStart = 0;
        int playerIndexEnd = maxTierRows;

        for (var i = 0; i < players.Count; i++)
        {
            if (players[i].PlayerId == DerbyNetwork.Instance.User.ID)
            {
                if (i < maxTierRows)
                {
                    //keep playerIndexStart at 0
                    break;
                }
                else if (i > (players.Count - maxTierRows))
                {
                    playerIndexStart = players.Count - maxTierRows;
                    playerIndexEnd = players.Count;
                }
                else
                {
                    playerIndexStart = i - 5;
                    playerIndexEnd = playerIndexStart + maxTierRows;
                }
                break;
            }
        }        

        for (int i = playerIndexStart; i < playerIndexEnd; i++ )
        {
            // Stops when the list is shorter than the window or a null entry is reached; no rows
            // are built after a null.
            if (i >= players.Count || players[i] == null)
                break;

            GameObject template = NGUITools.AddChild(tableParent.gameObject, rowPrefab);
            RankingTableRow newRow = template.GetComponent<RankingTableRow>();
            newRow.SetPlayerData(players[i]);
            if (newRow.IsLocalPlayer)
            {
                // If the local player falls outside the window, nothing sets this and the view is
                // not centred.
                localPlayerScrollTo = newRow.transform;
            }
        }

        tierName.text = GetRewardTierName(tourney, currentTier);
        playerRankingNumbers.text = GetRewardTierDescription(tourney, currentTier);
        // Strips the "Tier0" prefix from the enum name, so Tier03 shows as "3".
        tierNumber.text = currentTier.ToString().Replace("Tier0", string.Empty);
        
        TournamentReward reward = CardPackManager.Instance.GetTournamentReward(tourney.DateStart, currentTier);
        PackData rewardPack = CardPackManager.Instance.GetTournamentPackReward(reward);
        prizePack.SetPackData(rewardPack);

        // The count box appears only for multi-pack rewards, while the name gets the same count as
        // a suffix: a reward of 3 packs reads "x3" in the box and "<pack name> (x3)" in the name
        // label.
        NGUITools.SetActive(prizeNumBox, (reward.Count > 1));
        prizeNumLabel.text = string.Format("x{0}", reward.Count);
        prizeNameLabel.text = rewardPack.PackName;
        if (reward.Count > 1)
        {
            prizeNameLabel.text += string.Format(" (x{0})", reward.Count);
        }

        // Deferred with Invoke because Destroy in ClearTableRows removes the old rows only at the
        // end of the frame, so laying out the grid now would still count them.
        Invoke("RepositionScroller", 0.0f);
    }

    public void ClearTableRows()
    {
        foreach (Transform row in tableParent.transform)
        {
            Destroy(row.gameObject);
        }
    }

    private void RepositionScroller()
    {
        tableParent.Reposition();
        scroller.ResetPosition();

        if (localPlayerScrollTo != null)
        {
            UICenterOnChild scrollCenter = scroller.GetComponent<UICenterOnChild>();
            // Centring is enabled only for this move. The callback disables it and detaches itself
            // when the spring finishes, so the list is not pulled back while the user scrolls.
            scrollCenter.enabled = true;

            SpringPanel.OnFinished callback = delegate()
            {
                scrollCenter.enabled = false;
                scrollCenter.onFinished = null;
            };
            scrollCenter.onFinished = callback;
            scrollCenter.CenterOn(localPlayerScrollTo, true);
            // Cleared so a later reposition cannot centre on a row that has since been destroyed.
            localPlayerScrollTo = null;
        }
    }

    private string GetRewardTierName(Tournament tourney, TournamentPlayer.RewardTier rewardTier)
    {
        // Any tier value other than Tier01–Tier08 falls back to "Amateur"; the result is
        // upper-cased with a suffix, e.g. Tier02 gives "CHAMPIONSHIP TIER".
        string tierName = "Amateur";
        if (rewardTier == TournamentPlayer.RewardTier.Tier08)
            tierName = "Amateur";
        else if (rewardTier == TournamentPlayer.RewardTier.Tier07)
            tierName = "Rookie";
        else if (rewardTier == TournamentPlayer.RewardTier.Tier06)
            tierName = "Professional";
        else if (rewardTier == TournamentPlayer.RewardTier.Tier05)
            tierName = "Slugger";
        else if (rewardTier == TournamentPlayer.RewardTier.Tier04)
            tierName = "All-Star";
        else if (rewardTier == TournamentPlayer.RewardTier.Tier03)
            tierName = "Superstar";
        else if (rewardTier == TournamentPlayer.RewardTier.Tier02)
            tierName = "Championship";
        else if (rewardTier == TournamentPlayer.RewardTier.Tier01)
            tierName = "Legendary";

        return (tierName.ToUpper() + " TIER");
    }

    private string GetRewardTierDescription(Tournament tourney, TournamentPlayer.RewardTier rewardTier)
    {
        // Defaults treat tiers outside Tier01–Tier08 as bottom 20%. For Tier03 without a
        // tournament the caption is "Ranks (TOP 10% - 20%)". With a range of 1000 to 2000 it
        // becomes "Ranks 1,000 to 2,000 (TOP 10% - 20%)", where "n0" adds the current culture's
        // group separators.
        string percent = "20";
        string topBottom = "BOTTOM ";

        if (rewardTier == TournamentPlayer.RewardTier.Tier01)
        {
            topBottom = "TOP ";
            percent = "5";
        }
        else if (rewardTier == TournamentPlayer.RewardTier.Tier02)
        {
            topBottom = "TOP ";
            percent = "5% - 10";
        }
        else if (rewardTier == TournamentPlayer.RewardTier.Tier03)
        {
            topBottom = "TOP ";
            percent = "10% - 20";
        }
        else if (rewardTier == TournamentPlayer.RewardTier.Tier04)
        {
            topBottom = "TOP ";
            percent = "20% - 30";
        }
        else if (rewardTier == TournamentPlayer.RewardTier.Tier05)
        {
            topBottom = "TOP ";
            percent = "30% - 40";
        }
        else if (rewardTier == TournamentPlayer.RewardTier.Tier06)
        {
            topBottom = "TOP ";
            percent = "40% - 60";
        }
        else if (rewardTier == TournamentPlayer.RewardTier.Tier07)
        {
            topBottom = "BOTTOM ";
            percent = "40";
        }
        else if (rewardTier == TournamentPlayer.RewardTier.Tier08)
        {
            topBottom = "BOTTOM ";
            percent = "20";
        }

        string extraction = "Ranks (" + topBottom + percent + "%)";
        if (tourney != null)
        {
            int rankStart = tourney.GetRankRangeStart(rewardTier);
            int rankEnd = tourney.GetRankRangeEnd(rewardTier);
            extraction = "Ranks " + rankStart.ToString("n0") + " to " + rankEnd.ToString("n0") + " (" + topBottom + percent + "%)";
        }

        return extraction;
    }
   
    public void ShowError()
    {
    }
}
