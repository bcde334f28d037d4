/*
 * Accumulates per-match stats in a float array indexed by eStatType. A static Instance is assigned
 * in Reset, so it is null until some tracker has run Start or Reset. Callers write with SetStat or
 * IncrementStat and read with GetStat, which computes Outs and RoundOuts from other slots.
 * EndOfRound and EndOfMatch send selected values to analytics as strings, then pass the whole raw
 * array to the active user's stored stats.
 */
using UnityEngine;
using System.Collections.Generic;
using CYVERA.Analytics;


public class StatsTracker : MonoBehaviour {
	/// <summary>
	/// The values double as array indices. None is -1, so it maps to no slot, and Last equals the
	/// slot count (27) and sizes the array.
	/// </summary>
	public enum eStatType {
		None = -1,
		HRTotal,
		HRStreak,
		LongestHR,
		Placed,
		Score,
		Pitches,
		Swings,
		TotalDistance,
		TotalHRDistance,
		GamesPlayed,
		GamesWon,
		GamesLost,
        GameDuration,
        CoinsEarned,
        SeltaLorEarned,
        TicketsEarned,
        FoulBalls,
        BallsHit,
        MLBuckBalls,
        MLBuckBallEarnings,
        GoldBalls,
        GoldBallEarnings,
        PositionTotal,
        RoundHRTotal,
        RoundSwings,
        Outs,
        RoundOuts,
		Last,
	}
	
	/// <summary>
	/// Labels cover only the first 18 stats by index; past the end, DumpContents falls back to the
	/// enum name.
	/// </summary>
	public static string[] statLabels = {
		"HRTotal",
		"HRStreak",
		"LongestHR",
		"Placed",
		"Score",
		"Pitches",
		"Swings",
		"TotalDistance",
		"TotalHRDistance",
		"GamesPlayed",
		"GamesWon",
		"GamesLost",
        "GameDuration",
        "CoinsEarned",
        "SeltaLorEarned",
        "TicketsEarned",
        "FoulBalls",
        "BallsHit",
    };
	
	private static StatsTracker instance;

    /// <summary>
    /// Stats listed here are computed on read by CalculateStat instead of being read from the
    /// array.
    /// </summary>
    private List<eStatType> m_calculatedStats = new List<eStatType>() {
        eStatType.Outs,
        eStatType.RoundOuts,
    };

	private float[] m_statsTracked = new float[(int)eStatType.Last];

    private List<int> m_consumablesUsed = new List<int>();

	public static StatsTracker Instance { get { return instance; } }
	public float[] Stats { get { return m_statsTracked; } }
    public List<int> ConsumablesUsed { get { return m_consumablesUsed; } }
	private int NumStats { get { return (int)eStatType.Last; } }
	
	void Start() {
		Reset();
	}
	
	/// <summary>
	/// Also makes this component the static Instance, so the tracker that reset most recently is
	/// the one others reach.
	/// </summary>
	public void Reset() {
		instance = this;
		
		for (int i = 0; i < NumStats; ++i) {
			m_statsTracked[i] = 0;
		}

        // Replaces the list with a new one, so a list obtained earlier from ConsumablesUsed keeps
        // its entries.
        m_consumablesUsed = new List<int>();
	}
	
	public void DumpContents() {
		Debug.Log ("***StatsTracker:");
		for (int i = 0; i < NumStats; ++i) {
			string label = i < statLabels.Length ? statLabels[i] : ((eStatType)i).ToString();
			Debug.Log (label + ": " + m_statsTracked[i]);
		}
		Debug.Log ("***StatsTracker END");
		
	}

    public void SetStat(eStatType type, float value) {
        m_statsTracked[(int)type] = value;
    }

    public void UsedConsumabled(int id) {
        m_consumablesUsed.Add(id);
    }

	public void IncrementStat(eStatType type, float value) {
		m_statsTracked[(int)type] += value;
	}
	
	/// <summary>
	/// Example: with 12 Swings and 4 HRTotal, GetStat(Outs) returns 8, whatever is stored in the
	/// Outs slot.
	/// </summary>
	public float GetStat(eStatType type) {
        if (m_calculatedStats.Contains(type)) {
            return CalculateStat(type);
        }

		return m_statsTracked[(int)type];
	}

    private float CalculateStat(eStatType type) {
        if (type == eStatType.Outs) {
            // These values exist only through GetStat; the raw array passed to UpdateStats holds
            // whatever was stored in these slots.
            return GetStat(eStatType.Swings) - GetStat(eStatType.HRTotal);
        } else if (type == eStatType.RoundOuts) {
            return GetStat(eStatType.RoundSwings) - GetStat(eStatType.RoundHRTotal);
        }

        return 0;
    }

    public void EndOfMatch(bool isAuthentic, bool isSinglePlayer) { 
        
        // Logs the game-finished event, then sends seven stats as strings under the finished-stats
        // event.
        AnalyticsManager.LogGameFinished();

        Dictionary<string,object>parameters = new Dictionary<string, object>()
        {
            {FlurryEvents.Game_Finished_Stats_PHomeRuns, GetStat(eStatType.HRTotal).ToString() },
            { FlurryEvents.Game_Finished_Stats_PHRStreak, GetStat(eStatType.HRStreak).ToString() },          
            { FlurryEvents.Game_Finished_Stats_PHRLongest, GetStat(eStatType.LongestHR).ToString() },    
            { FlurryEvents.Game_Finished_Stats_PPlace, GetStat(eStatType.Placed).ToString() },                  
            { FlurryEvents.Game_Finished_Stats_PDuration, GetStat(eStatType.GameDuration).ToString() },     
            // score
            { FlurryEvents.Game_Finished_Stats_PScore, GetStat(eStatType.Score).ToString() },                 
            { FlurryEvents.Game_Finished_Stats_FoulBalls, GetStat(eStatType.FoulBalls).ToString() },
        };
        
        AnalyticsManager.Track(FlurryEvents.Game_Finished_Stats, parameters);

        DatabaseManager.ActiveUser.UpdateStats(m_statsTracked, isAuthentic, isSinglePlayer);
	}

    public void EndOfRound(bool isAuthentic, bool isSinglePlayer) {
        
        // Sends the round's game mode and play mode first, then a five-stat summary that leaves
        // out place and foul balls.
        Dictionary<string, object> parameters = new Dictionary<string, object>() {
            { FlurryEvents.Game_Finished_PType, GameMode.GetGameMode().DisplayString() },
            { FlurryEvents.Game_Finished_PMulti, GameMode.GetPlayMode().ToString() }
        };

        AnalyticsManager.Track(FlurryEvents.Round_Finished, parameters);

        parameters = new Dictionary<string, object>()
        {
            {FlurryEvents.Game_Finished_Stats_PHomeRuns, GetStat(eStatType.HRTotal).ToString() },
            { FlurryEvents.Game_Finished_Stats_PHRStreak, GetStat(eStatType.HRStreak).ToString() },
            { FlurryEvents.Game_Finished_Stats_PHRLongest, GetStat(eStatType.LongestHR).ToString() },
            { FlurryEvents.Game_Finished_Stats_PDuration, GetStat(eStatType.GameDuration).ToString() },
            // score
            { FlurryEvents.Game_Finished_Stats_PScore, GetStat(eStatType.Score).ToString() },
        };

        AnalyticsManager.Track(FlurryEvents.Round_Finished_Stats, parameters);

        DatabaseManager.ActiveUser.UpdateStats(m_statsTracked, isAuthentic, isSinglePlayer);
    }
}
