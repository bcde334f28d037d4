/*
 * Turns server SFSObject payloads into plain client objects: one player's standing in a
 * tournament, a user's profile stats with per-round results, and login form fields.
 * TournamentPlayer.CreateFromSFSObject copies fixed keys into properties and starts every player
 * at the lowest reward tier; DetermineRewardTier can later move that tier based on
 * CurrentPlacePercentage. UserInfo.CreateFromSFSObject asks GameMode which nested stats object to
 * read, then builds the Rounds list that its per-game and latest-round properties are computed
 * from.
 */
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;

using UnityEngine;

namespace CYVERA.Network
{
    /// <summary>
    /// One player's row in one tournament; the counts come from the server, while the reward tier
    /// is worked out on the client from the place fields.
    /// </summary>
    public class TournamentPlayer
    {
        public TournamentPlayer()
        {
        }

        /// <summary>
        /// Underlying values run Tier01 = 0 through Tier08 = 7 and None = 8. NotInTier and
        /// BigLeague share their numbers with Tier01 and Tier08, so they compare equal to them. The
        /// integer value is sent to the server in TournamentDataManager.GetTierData, so reordering
        /// members changes what is requested.
        /// </summary>
        public enum RewardTier
        {
            Tier01, //Top 5%
            Tier02, //Top 10%
            Tier03, //Top 20%
            Tier04, //Top 30%
            Tier05, //Top 40%
            Tier06, //Top 60%
            Tier07, //Top 80%
            Tier08, //Top 100%
            None,
            NotInTier = Tier01,
            BigLeague = Tier08,
        }

        /// <summary>
        /// Each value is the inclusive upper bound, in percent, of the RewardTier with the same
        /// name. DetermineRewardTier tests them from smallest to largest, so the first bound the
        /// percentage fits under decides the tier.
        /// </summary>
        public enum RewardTierThresholds
        {
            Tier01 = 5,  //Top 5%
            Tier02 = 10, //Top 10%
            Tier03 = 20, //Top 20%
            Tier04 = 30, //Top 30%
            Tier05 = 40, //Top 40%
            Tier06 = 60, //Top 60%
            Tier07 = 80, //Top 80%
            Tier08 = 100, //Top 100%
        }

        public enum TournamentPlayerStatus
        {
            NotEntered,
            Entered,
            Collected,
        }

        public int TournamentId
        {
            get;set;
        }

        public int PlayerId
        {
            get;set;
        }

        /// <summary>
        /// Holds the raw status integer from the payload before it is cast to
        /// TournamentPlayerStatus; the cast does no range check, so a value other than 0, 1 or 2
        /// becomes an unnamed enum value.
        /// </summary>
        int StatusInt
        {
            get; set;
        }

        public TournamentPlayerStatus Status
        {
            get;set;
        }

        public int TotalDistance
        {
            get;set;
        }


        /// <summary>
        /// Divides by 5280, the number of feet in a mile, so TotalDistance is treated as feet;
        /// 10560 gives 2.0.
        /// </summary>
        public float TotalDistanceInMiles
        {
            get
            {
                return TotalDistance / 5280f;
            }
        }

        /// <summary>
        /// Returns 0 when TotalGames is 0 rather than dividing by zero; 900 over 3 games gives 300.
        /// </summary>
        public float AverageDistance
        {
            get  {
                return TotalGames == 0 ? 0 : (float)TotalDistance / (float)TotalGames;}
        }
        
        public float AverageDistanceInMiles
        {
            get
            {
                return AverageDistance / 5280f;
            }
        }

        public int TotalHomeRuns
        {
            get;set;
        }

        public int TotalGames
        {
            get;set;
        }

        public int CurrentPlace
        {
            get;set;
        }

        /// <summary>
        /// Kept as a fraction and scaled by 100 in DetermineRewardTier; CreateFromSFSObject sets it
        /// to 1.0 rather than reading it.
        /// </summary>
        public float CurrentPlacePercentage
        {
            get;set;
        }

        public RewardTier CurrentRewardTier
        {
            get;set;
        }

        public int CYVERAPlayerUsed
        {
            get;set;
        }

        public string CYVERANickname
        {
            get;set;
        }

        public int MultiplayerRating
        {
            get;set;
        }

        /// <summary>
        /// A CurrentPlace of 0 goes straight to Tier08. Otherwise the fraction is scaled to a
        /// percentage and compared against the thresholds in order; 0.25 becomes 25, fails 5, 10
        /// and 20, and passes 30, giving Tier04. A percentage above 100 matches no branch and
        /// leaves CurrentRewardTier unchanged.
        /// </summary>
        public void DetermineRewardTier()
        {
            if(CurrentPlace == 0)
            {
                CurrentRewardTier = RewardTier.Tier08;
                return;
            }

            float percentage = CurrentPlacePercentage * 100.0f;

            if(percentage <= (int)RewardTierThresholds.Tier01)
            {
                CurrentRewardTier = RewardTier.Tier01;
            }
            else if(percentage <= (int)RewardTierThresholds.Tier02)
            {
                CurrentRewardTier = RewardTier.Tier02;
            }
            else if(percentage <= (int)RewardTierThresholds.Tier03)
            {
                CurrentRewardTier = RewardTier.Tier03;
            }
            else if(percentage <= (int)RewardTierThresholds.Tier04)
            {
                CurrentRewardTier = RewardTier.Tier04;
            }
            else if(percentage <= (int)RewardTierThresholds.Tier05)
            {
                CurrentRewardTier = RewardTier.Tier05;
            }
            else if(percentage <= (int)RewardTierThresholds.Tier06)
            {
                CurrentRewardTier = RewardTier.Tier06;
            }
            else if(percentage <= (int)RewardTierThresholds.Tier07)
            {
                CurrentRewardTier = RewardTier.Tier07;
            }
            else if(percentage <= (int)RewardTierThresholds.Tier08)
            {
                CurrentRewardTier = RewardTier.Tier08;
            }
        }

        /// <summary>
        /// Reads each field by its server key. The place percentage and reward tier are not in the
        /// payload; they start at 1.0 and Tier08, so calling DetermineRewardTier before the
        /// percentage is set again still gives Tier08.
        /// </summary>
        public static TournamentPlayer CreateFromSFSObject(ISFSObject gameObject)
        {
            TournamentPlayer createdTournamentData = new TournamentPlayer();
            createdTournamentData.TournamentId = gameObject.GetInt("tournament_id");
            createdTournamentData.PlayerId = gameObject.GetInt("player_id");
            createdTournamentData.StatusInt = gameObject.GetInt("status");
            createdTournamentData.Status = (TournamentPlayerStatus)createdTournamentData.StatusInt;
            createdTournamentData.TotalDistance = gameObject.GetInt("total_distance");
            createdTournamentData.TotalHomeRuns = gameObject.GetInt("total_homeruns");
            createdTournamentData.TotalGames = gameObject.GetInt("total_games");
            createdTournamentData.CYVERAPlayerUsed = gameObject.GetInt("cyvera_player_used");
            createdTournamentData.CurrentPlace = gameObject.GetInt("current_place");
            createdTournamentData.CurrentPlacePercentage = 1.0f;
            createdTournamentData.CurrentRewardTier = RewardTier.Tier08;
            createdTournamentData.CYVERANickname = gameObject.GetUtfString("cyvera_nickname");
            createdTournamentData.MultiplayerRating = gameObject.GetInt("multiplayer_rating");

            return createdTournamentData;
        }

        public override string ToString()
        {
            return string.Format("Tournament: {0}, Player: {1}, Nickname: {2}, Status: {3}" +
                                    ", TotalDistance: {4}, TotalHomeRuns: {5}, TotalGames: {6}, CurrentPlace: {7}, CurrentRewardTier: {8}, CYVERAPlayerUsed: {9}",
                                  TournamentId, PlayerId, CYVERANickname, Status, TotalDistance,
                                  TotalHomeRuns, TotalGames, CurrentPlace, CurrentRewardTier, CYVERAPlayerUsed);
        }
    }

    
}

/// <summary>
/// A user's profile for the current game mode, plus the rounds of the game in progress, from which
/// the per-game bests and the latest values are derived.
/// </summary>
public class UserInfo
{
    public UserInfo()
    {
    }

    public static UserInfo CreateFromSFSObject(ISFSObject sfsObject)
    {
        UserInfo parsedResult = new UserInfo();
        parsedResult.ID = sfsObject.GetInt("id");
        parsedResult.Name = sfsObject.GetUtfString("cyvera_nickname");
        parsedResult.FacebookID = sfsObject.GetUtfString("facebook_id");

        ISFSObject dataObj = null;
        // Authentic mode reads "authentic_data" and has no best duration or score. Any other mode
        // reads "arcade_data". The shared rating and home-run fields are then taken from whichever
        // object was chosen.
        if(GameMode.GetGameMode() == eGameMode.Authentic)
        {
            dataObj = sfsObject.GetSFSObject("authentic_data");
            parsedResult.BestGameDuration = 0;
            parsedResult.BestScore = 0;
        }
        else
        {
            dataObj = sfsObject.GetSFSObject("arcade_data");
            parsedResult.BestGameDuration = dataObj.GetFloat("best_game_duration");
            parsedResult.BestScore = dataObj.GetInt("best_score");
        }

        parsedResult.Rating = dataObj.GetInt("rating");
        parsedResult.Wins = dataObj.GetInt("wins");
        parsedResult.Losses = dataObj.GetInt("losses");
        parsedResult.BestHrTotal = dataObj.GetInt("best_hr_total");
        parsedResult.BestHrStreak = dataObj.GetInt("best_hr_streak");
        parsedResult.BestHrDistance = dataObj.GetFloat("best_hr_distance");        
        
        // Rounds are added in payload order, and LatestHrTotal and LatestRoundNumber read the last
        // element, so the server's order matters.
        ISFSArray roundsArray = sfsObject.GetSFSArray("rounds");

        List<PlayerRoundInfo> newRounds = new List<PlayerRoundInfo>();

        foreach(ISFSObject round in roundsArray)
        {
            newRounds.Add(PlayerRoundInfo.CreateFromSFSObject(round));
        }

        parsedResult.Rounds = newRounds;
        
        return parsedResult;
    }

    public int BestHrTotalInCurrentGame
    {
        get
        {
            // DefaultIfEmpty makes Max return 0 for an empty round list instead of throwing.
            return Rounds.Select(round => round.HrTotal).DefaultIfEmpty(0).Max();
        }
    }

    public int BestHrStreakInCurrentGame
    {
        get
        {
            return Rounds.Select(round => round.HrStreak).DefaultIfEmpty(0).Max();
        }
    }

    public float BestHrDistanceInCurrentGame
    {
        get
        {
            return Rounds.Select(round => round.HrDistance).DefaultIfEmpty(0f).Max();
        }
    }

    public int BestScoreInCurrentGame
    {
        get
        {
            return Rounds.Select(round => round.Score).DefaultIfEmpty(0).Max();
        }
    }

    public int ID
    {
        get; set;
    }

    public string Name
    {
        get; set;
    }

    public string FacebookID
    {
        get; set;
    }

    public int Rating
    {
        get; set;
    }

    public int Wins
    {
        get;set;
    }

    public int Losses
    {
        get;set;
    }

    public int BestHrTotal
    {
        get;set;
    }

    public int BestHrStreak
    {
        get;set;
    }

    public float BestHrDistance
    {
        get;set;
    }

    public float BestGameDuration
    {
        get;set;
    }

    public int BestScore
    {
        get;set;
    }

    public List<PlayerRoundInfo> Rounds
    {
        get
        {
            return rounds;
        }
        set
        {
            rounds = value;
        }
    }

    public int LatestHrTotal
    {
        get
        {
            if(Rounds != null && Rounds.Count > 0)
            {
                return Rounds[Rounds.Count - 1].HrTotal;
            }

            return 0;
        }
    }

    public int LatestRoundNumber
    {
        get
        {
            if(Rounds != null && Rounds.Count > 0)
            {
                // Gives the number of the next round: if the last round's Round is 2, this returns
                // 3. With no rounds it returns 1.
                return Rounds[Rounds.Count - 1].Round + 1;
            }

            return 1;
        }
    }

    /// <summary>
    /// Starts as an empty list, so the derived properties work before CreateFromSFSObject assigns
    /// parsed rounds.
    /// </summary>
    private List<PlayerRoundInfo> rounds = new List<PlayerRoundInfo>();
}

public class UserLogin
{
    #region Public interface
    /// <summary>
    /// Starts with empty strings and false, so a new login form has no null fields.
    /// </summary>
    public UserLogin()
    {
        Password = string.Empty;
        Email = string.Empty;
        OptIn = false;
    }

    public string Password { get; set; }

    public string Email { get; set; }

    public bool OptIn { get; set; }
    #endregion
}
