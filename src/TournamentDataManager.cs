/*
 * A lazily created singleton that caches the latest tournament and the current user's row in it,
 * and hands out tournament requests through DerbyNetwork. Callers of GetTournamentData either get
 * the cached tournament at once or have their callback queued until a successful response arrives.
 * The collect, player and tier requests all read the cached tournament's id, so tournament data
 * must be loaded before any of them is called.
 */
using System;
using UnityEngine;

using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using CYVERA.Network;


public class TournamentDataManager
{
    private static TournamentDataManager instance;
    public static TournamentDataManager Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new TournamentDataManager();
            }
            return instance;
        }
    }

    public delegate void TournamentDataHandler(Tournament tourney);
    public event Action<Tournament> OnTournamentDataReceived;
    /// <summary>
    /// Callbacks waiting for the next successful tournament response, run in the order they
    /// arrived.
    /// </summary>
    Queue<TournamentDataHandler> OnDataReceivedQueue = new Queue<TournamentDataHandler>();

    public Tournament CurrentTournamentData
    {
        get { return lastTournamentData;}
    }

    public TournamentPlayer LastTournamentPlayerData
    {
        get { return lastTournamentPlayerData;}
    }

    ServerRequest dataRequest;
    Tournament lastTournamentData;
    TournamentPlayer lastTournamentPlayerData;

    /// <summary>
    /// Serves the cache only when there is one, a callback is given and no refresh is forced.
    /// Otherwise it queues the callback and sends a new request. Each call that misses sends its
    /// own request, and the first OK response drains every queued callback.
    /// </summary>
    public void GetTournamentData(TournamentDataHandler callback, bool forceRefresh)
    {
        Debug.Log("--> GetTournamentData");
        if(lastTournamentData != null && callback != null && !forceRefresh)
        {
            callback(lastTournamentData);
        }
        else
        {
            OnDataReceivedQueue.Enqueue(callback);

            RefreshTournamentData();
        }
    }

    public void RefreshTournamentData()
    {
        dataRequest = DerbyNetwork.Instance.GetTournament(OnTournamentDataResponse, 0);
    }

    /// <summary>
    /// Empties the queue before returning and skips null entries, which arrive when a refresh is
    /// called with no callback.
    /// </summary>
    private void FireDataReceivedQueue(Tournament tourney)
    {
        while(OnDataReceivedQueue.Count > 0)
        {
            TournamentDataHandler handler = OnDataReceivedQueue.Dequeue();
            if(handler != null)
            {
                handler(tourney);
            }
        }
    }

    /// <summary>
    /// On an OK response, the cached tournament is replaced with the one returned; the caller's
    /// callback runs whatever the status.
    /// </summary>
    public void TryCollectLastTournament(Action<TournamentResponse> callback)
    {
        DerbyNetwork.Instance.UpdateTournamentPlayerStatus((TournamentResponse tourneyResponse) => {
                                                                                    if(tourneyResponse.Status == ResponseStatus.OK)
                                                                                    {
                                                                                        lastTournamentData = tourneyResponse.TournamentData;
                                                                                    }
                                                                                    
                                                                                    
                                                                                    if(callback != null)
                                                                                    {
                                                                                        callback(tourneyResponse); 
                                                                                    }
                                                                                    },
                                                                                    lastTournamentData.TournamentId,
                                                                                    TournamentPlayer.TournamentPlayerStatus.Collected);
    }

    public void GetTournamentPlayerData(Action<TournamentPlayerResponse> callback, int tier = -1)
    {
        int statusFilter = 10;

        DerbyNetwork.Instance.GetTournamentPlayers((TournamentPlayerResponse response) => {
                                                                                    if(response.Status == ResponseStatus.OK)
                                                                                    {
                                                                                        foreach(TournamentPlayer tp in response.TournamentPlayerData)
                                                                                        {
                                                                                            // Picks out the current user's row; if several
                                                                                            // match, the last one wins, and if none match, the
                                                                                            // previously cached row is kept.
                                                                                            if(tp.PlayerId == DerbyNetwork.Instance.User.ID)
                                                                                            {
                                                                                                lastTournamentPlayerData = tp;
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                    
                                                                                    
                                                                                    if(callback != null)
                                                                                    {
                                                                                        callback(response); 
                                                                                    }
                                                                                    },
                                                                                    lastTournamentData.TournamentId,
                                                                                    statusFilter,
                                                                                    tier);
    }

    /// <summary>
    /// Asks the cached tournament how many players belong to the tier and requests that many,
    /// passing the tier's integer value.
    /// </summary>
    public void GetTierData(TournamentPlayer.RewardTier tier, Action<TournamentPlayerResponse> callback)
    {
        int players = lastTournamentData.GetTotalPlayersInRewardTier(tier);
        DerbyNetwork.Instance.GetTournamentPlayers(callback, lastTournamentData.TournamentId, players, (int)tier);
    }


    private void OnTournamentDataResponse(TournamentResponse response)
    {
        // A response that is not OK leaves the cache and the queue untouched, so queued callbacks
        // wait for a later successful refresh.
        if(response.Status == ResponseStatus.OK)
        {
            lastTournamentData = response.TournamentData;
            FireDataReceivedQueue(lastTournamentData);
        }
    }
}
