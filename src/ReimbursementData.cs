/*
 * Holds the currency and items granted to a player as a reimbursement, parsed from a server data
 * object. CreateFromSFSObject reads two currency counts and a reward day as integers, then turns
 * string arrays into lists. The five equipment categories become shard entries tagged with their
 * shard type, stadiums become integers and packs stay strings. Entries that fail to parse are
 * logged and dropped instead of aborting the whole object. ToString flattens everything into one
 * bracketed line.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using ObjectPersistence;
using System.Linq;
using UnityEngine;

public class ReimbursementData
{
	public ReimbursementData() {
	}

    public int SeltaLor { get; private set; }
    public int Coins {get; private set; }
    public int DailyRewardDay { get; private set; }
    public List<ReimbursementShards> Players { get; private set; }
    public List<ReimbursementShards> Bats { get; private set; }
    public List<ReimbursementShards> Gloves { get; private set; }
    public List<ReimbursementShards> Cleats { get; private set; }
    public List<ReimbursementShards> Uniforms { get; private set; }
    public List<int> Stadiums { get; private set; }
    public List<string> Packs { get; private set; }

    /// <summary>
    /// Parses each entry on its own, so one bad value is skipped instead of failing the whole list.
    /// For example, {"3", "x", "7"} yields [3, 7] with one logged error.
    /// </summary>
    private static List<int> StringArrayToIntList(string[] inputList) {
        List<int> outputList = new List<int>();
        
        foreach(string inputString in inputList) {
            try {
                outputList.Add(int.Parse(inputString));
            }
            catch(Exception e) {
                Debug.LogError(e);
            }
        }

        return outputList;
    }

    /// <summary>
    /// Follows the same skip-and-log rule as StringArrayToIntList. A failure here comes from
    /// FromDataString, such as a non-numeric id or count.
    /// </summary>
    private static List<ReimbursementShards> ParseShards(ShardData.ShardType type, string[] inputList) {
        List<ReimbursementShards> scMissingList = new List<ReimbursementShards>();

        foreach (string s in inputList) {
            try {
                scMissingList.Add(ReimbursementShards.FromDataString(type, s));
            }
            catch (Exception e) {
                Debug.LogError(e);
            }
        }

        return scMissingList;
    }

	public static ReimbursementData CreateFromSFSObject(ISFSObject sfsRep) {
		ReimbursementData data = new ReimbursementData();
        // The currency read from the "bucks" key is stored as SeltaLor.
        data.SeltaLor = sfsRep.GetInt("bucks");
        data.Coins = sfsRep.GetInt("coins");
        data.DailyRewardDay = sfsRep.GetInt("dailyRewardDay");
        data.Players = ParseShards(ShardData.ShardType.Player, sfsRep.GetUtfStringArray("players"));
        data.Bats = ParseShards(ShardData.ShardType.Bat, sfsRep.GetUtfStringArray("bats"));
        data.Gloves = ParseShards(ShardData.ShardType.Glove, sfsRep.GetUtfStringArray("gloves"));
        data.Cleats = ParseShards(ShardData.ShardType.Cleat, sfsRep.GetUtfStringArray("cleats"));
        data.Uniforms = ParseShards(ShardData.ShardType.Uniform, sfsRep.GetUtfStringArray("uniforms"));
        data.Stadiums = StringArrayToIntList(sfsRep.GetUtfStringArray("stadiums"));
        // Packs are kept as the raw strings received, with no parsing.
        data.Packs = sfsRep.GetUtfStringArray("packs").ToList();
		return data;
	}

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        // The three numeric fields come first. Each list item then follows as its own
        // comma-separated entry, prefixed with its category name.
        sb.AppendFormat("[ReimbursementData: SeltaLor={0}, Coins={1}, DailyRewardDay={2}",
            SeltaLor,
            Coins,
            DailyRewardDay
        );
        foreach (ReimbursementShards rs in Players)
        {
                sb.AppendFormat(", Player {0}", rs.ToString());
        }
        foreach (ReimbursementShards rs in Bats)
        {
                sb.AppendFormat(", Bat {0}", rs.ToString());
        }
        foreach (ReimbursementShards rs in Gloves)
        {
                sb.AppendFormat(", Glove {0}", rs.ToString());
        }
        foreach (ReimbursementShards rs in Cleats)
        {
                sb.AppendFormat(", Cleat {0}", rs.ToString());
        }
        foreach (ReimbursementShards rs in Uniforms)
        {
                sb.AppendFormat(", Uniform {0}", rs.ToString());
        }
        foreach (int s in Stadiums)
        {
                sb.AppendFormat(", Stadium {0}", s.ToString());
        }
        foreach (string s in Packs)
        {
                sb.AppendFormat(", Pack {0}", s.ToString());
        }
        sb.Append("]");
        return sb.ToString();
    }
}

/// <summary>
/// Being a struct, each entry read out of a list is an independent copy.
/// </summary>
public struct ReimbursementShards {
    public ShardData.ShardType shardType;
    public int id;
    public int shards;

    /// <summary>
    /// Expects "id:count", so "12:40" gives id 12 and 40 shards. Extra parts, as in "1:2:3", are
    /// ignored. A string with no colon leaves both values at 0. A non-numeric part makes int.Parse
    /// throw.
    /// </summary>
    public static ReimbursementShards FromDataString(ShardData.ShardType type, string data){
        ReimbursementShards rs = new ReimbursementShards();
        rs.shardType = type;
        string[] parts = data.Split(new char[] { ':' });
        if (parts.Length >= 2) {
            rs.id = int.Parse(parts[0]);
            rs.shards = int.Parse(parts[1]);
        }
        return rs;
    }

    public override string ToString() {
        return string.Format("[ReimbursementShards shardType:{0}, id:{1}, shards: {2}]",
            shardType,
            id,
            shards
        );
    }
}
