/*
 * Holds the client's view of a two-player match built from SmartFox server objects: the
 * constructor reads settings, status and both players, and UpdateGameInfoFromServerData later
 * refreshes them in place. SetLocalPlayer must run before GetLocalPlayer, VerifyLocalWinner or
 * CalculateWinner, since these look up players by localPlayerId, which defaults to 0. Winners are
 * ranked by home runs, then total distance, then max distance. The private winner_id is exposed
 * only through LocalPlayerVictory.
 */
using System; using System.IO;using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using ObjectPersistence;
using UnityEngine;

public class HeadToHeadGame
{
    // settings
    public int id;
    public int round_duration_seconds;
    public int stadium_id;
    
    // status
    public DateTime creation_time;
    public DateTime start_time;
    public DateTime completed_time;
    public bool is_started = false;
    public bool is_completed = false;
    public bool aborted = false;
    public bool self_aborted = false;
    public bool local_player_complete = false;
    
    // dynamic variables
    int winner_id;
    /// <summary>
    /// Milliseconds left, set only by UpdateGameInfoFromServerData; the constructor leaves it at 0.
    /// </summary>
    public int time_remaining; 
    public Dictionary<int, HeadToHeadGamePlayer> players;
    public int localPlayerId;

    public ObjectPersistence.PackData VictoryPack;
    public string tournament_name = "HEAD TO HEAD";

    /// <summary>
    /// Leaves players null, so the player lookups throw until the dictionary is assigned.
    /// </summary>
    public HeadToHeadGame() 
    {
    }

    public HeadToHeadGame(ISFSObject sfsObject)
    {
        id = sfsObject.GetInt("game_id");        
        round_duration_seconds = sfsObject.GetInt("round_duration_seconds");
        stadium_id = sfsObject.GetInt("stadium_id");
        is_started = sfsObject.GetBool("is_started");
        is_completed = sfsObject.GetBool("is_completed");
        aborted = sfsObject.GetBool("aborted");
        // A negative value means no winner yet, as LocalPlayerVictory checks.
        winner_id = sfsObject.GetInt("winner_id");
        
        if (is_started)
        {
            // start_time is parsed only once the game has started, so before that it keeps
            // DateTime's default; DateTime.Parse throws on text it cannot read.
            start_time = DateTime.Parse(sfsObject.GetUtfString("start_time"));
        }

        // load player game data
        players = new Dictionary<int, HeadToHeadGamePlayer>();
        HeadToHeadGamePlayer player1data = new HeadToHeadGamePlayer(sfsObject.GetSFSObject("player_1"));
        HeadToHeadGamePlayer player2data = new HeadToHeadGamePlayer(sfsObject.GetSFSObject("player_2"));

        // add players to game
        players.Add(player1data.player_id, player1data);
        players.Add(player2data.player_id, player2data);
        
    }


    public int SecondsRemaining
    {
        get
        {
            // Rounds up so a partial second still counts, e.g. 1500 ms becomes 1.5 and then 2.
            var timeUntilStart = (time_remaining / 1000f);
            return Mathf.CeilToInt(timeUntilStart);
        }
    }

    public bool LocalPlayerVictory()
    {
        return winner_id >= 0 && localPlayerId == winner_id;
    }

    //our local player winning system
    public void VerifyLocalWinner()
    {
        // Only ever promotes the local player. If the local player is already marked the winner,
        // nothing changes. Forfeits are not considered. Ties in home runs and distance with equal
        // max distance go to the local player, e.g. 3 vs 3 HR, 400 vs 400 distance, 120 vs 120 max
        // gives a local win.
        var lp = GetLocalPlayer();
        var op = GetOpponentPlayer();
        var localPlayerWin = false;
        if(!lp.winner )
        {
            // tie breakers
            if (lp.hr_total > op.hr_total)
            {
                localPlayerWin = true;
            }
            else if(lp.hr_total == op.hr_total)
            {
                if(lp.distance_total > op.distance_total)
                {
                    localPlayerWin = true;
                }
                else if (lp.distance_total == op.distance_total && lp.max_distance >= op.max_distance)
                {
                    localPlayerWin = true;
                }
            }
        }
        if(localPlayerWin)
        {
            lp.winner = true;
            op.winner = false;
            winner_id = lp.player_id;
        }
    }

    // calculate winner based on scores
    public void CalculateWinner()
    {
        // Forfeits are settled first, and a local forfeit is checked before the opponent's. Exact
        // ties on all three stats go to the local player. Example: 2 vs 2 HR and 300 vs 350
        // distance marks the opponent.
        HeadToHeadGamePlayer local_player_data = GetLocalPlayer();
        HeadToHeadGamePlayer opponent_player_data = GetOpponentPlayer();

        // forfeit victory
        if (local_player_data.forfeit)
        {
            opponent_player_data.winner = true;
        }
        else if (opponent_player_data.forfeit)
        {
            local_player_data.winner = true;
        }
        else if (local_player_data.hr_total > opponent_player_data.hr_total)
        {
            local_player_data.winner = true;
        }
        else if (opponent_player_data.hr_total > local_player_data.hr_total)
        {
            opponent_player_data.winner = true;
        }
        else if (local_player_data.distance_total > opponent_player_data.distance_total)
        {
            local_player_data.winner = true;
        }
        else if (opponent_player_data.distance_total > local_player_data.distance_total)
        {
            opponent_player_data.winner = true;
        }
        else if (local_player_data.max_distance > opponent_player_data.max_distance)
        {
            local_player_data.winner = true;
        }
        else if (opponent_player_data.max_distance > local_player_data.max_distance)
        {
            opponent_player_data.winner = true;
        }
        else
        {
            local_player_data.winner = true;
        }

        // Loser flags are never cleared here, so winner_id follows whether the local player's flag
        // is set.
        winner_id = local_player_data.winner ? local_player_data.player_id : opponent_player_data.player_id;
    }

    // convenience for getting player data
    public HeadToHeadGamePlayer GetLocalPlayer()
    {
        // Throws KeyNotFoundException if localPlayerId is not one of the loaded players.
        return players[localPlayerId];
    }

    public HeadToHeadGamePlayer GetOpponentPlayer()
    {
        // Returns the first entry whose key differs from the local id, or null if no such entry
        // exists.
        foreach(KeyValuePair<int, HeadToHeadGamePlayer> pair in players)
        {
            if (pair.Key != localPlayerId)
            {
                return pair.Value;
            }
        }
        return null;
    }

    public void UpdateGameInfoFromServerData(ISFSObject sfsObject)
    {
        round_duration_seconds = sfsObject.GetInt("round_duration_seconds");
        is_started = sfsObject.GetBool("is_started");
        is_completed = sfsObject.GetBool("is_completed");
        aborted = sfsObject.GetBool("aborted");
        winner_id = sfsObject.GetInt("winner_id");
        if (is_started)
        {
            start_time = DateTime.Parse(sfsObject.GetUtfString("start_time"));
        }
        time_remaining = sfsObject.GetInt("time_remaining");

        // load player game data
        HeadToHeadGamePlayer player1data = new HeadToHeadGamePlayer(sfsObject.GetSFSObject("player_1"));
        HeadToHeadGamePlayer player2data = new HeadToHeadGamePlayer(sfsObject.GetSFSObject("player_2"));
        
        // re-loading won't update the current opponent player object that some GUI may be referencing (crashing when referencing players who left)
        players[player1data.player_id].UpdateFromServer(sfsObject.GetSFSObject("player_1"));
        players[player2data.player_id].UpdateFromServer(sfsObject.GetSFSObject("player_2"));
    }

    public void SetLocalPlayer(int playerId)
    {
        localPlayerId = playerId;
    }
}
