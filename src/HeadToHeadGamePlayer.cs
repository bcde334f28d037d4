/*
 * Client-side record of one player in a head-to-head match, read from a SmartFox object. The
 * constructor reads the id, nickname and equipment once, then calls UpdateFromServer. That method
 * refreshes rating, flags and score and can be called again on later server updates. SetScore
 * changes the score locally and reports whether it differs. Equipment getters return a placeholder
 * for any missing type.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public class HeadToHeadGamePlayer
{
    public int player_id;
    public string nickname;
    public int rating;
    public int post_match_rating;
    public bool isReady;
    public bool forfeit;
    public bool winner;

    public int hr_total;
    public int distance_total;
    public int max_distance;

    /// <summary>
    /// One entry per equipment type; a later item of the same type overwrites an earlier one.
    /// </summary>
    Dictionary<H2HEquipment.eType, H2HEquipment> equipment = new Dictionary<H2HEquipment.eType, H2HEquipment>();

    public HeadToHeadGamePlayer(ISFSObject sfsObject)
    {
        player_id = sfsObject.GetInt("player_id");
        nickname = sfsObject.GetUtfString("nickname");
        string[] items = sfsObject.GetUtfStringArray("equipment");
        // An absent equipment array leaves the dictionary empty, and each string present is parsed
        // as JSON.
        if (items != null)
        {
            foreach (string item in items)
            {
                H2HEquipment e = H2HEquipment.CreateFromJsonString(item);
                equipment[e.equipmentType] = e;
            }
        }
        UpdateFromServer(sfsObject);
    }

    /// <summary>
    /// Overwrites all eight server-side fields. The id, nickname and equipment are left as they
    /// are.
    /// </summary>
    public void UpdateFromServer(ISFSObject sfsObject)
    {
        rating = sfsObject.GetInt("rating");
        post_match_rating = sfsObject.GetInt("post_match_rating");
        isReady = sfsObject.GetBool("is_ready");
        forfeit = sfsObject.GetBool("forfeit");
        winner = sfsObject.GetBool("winner");
        hr_total = sfsObject.GetInt("hr_total");
        distance_total = sfsObject.GetInt("distance_total");
        max_distance = sfsObject.GetInt("max_distance");
    }

    // true when the score changed
    public bool SetScore(int homeRuns, int distanceTotal, int longestHr)
    {
        // Compared before overwriting. With stored values 3, 1200, 420 and arguments 3, 1200, 450
        // it returns true, and all three values are stored either way.
        bool changed = homeRuns != hr_total || distanceTotal != distance_total || longestHr != max_distance;
        hr_total = homeRuns;
        distance_total = distanceTotal;
        max_distance = longestHr;
        return changed;
    }

    public H2HEquipment GetCyveraPlayer() { return GetEquipment(H2HEquipment.eType.Player); }
    public H2HEquipment GetBat() { return GetEquipment(H2HEquipment.eType.Bat); }
    public H2HEquipment GetGlove() { return GetEquipment(H2HEquipment.eType.Glove); }
    public H2HEquipment GetCleat() { return GetEquipment(H2HEquipment.eType.Cleat); }

    public void SetCYVERAPlayer(int playerId)
    {
        // Replaces only the id and keeps the current player entry's level, which is 0 when there
        // is none.
        equipment[H2HEquipment.eType.Player] = new H2HEquipment(H2HEquipment.eType.Player, playerId, GetCyveraPlayer().level);
    }

    H2HEquipment GetEquipment(H2HEquipment.eType type)
    {
        H2HEquipment e;
        if (!equipment.TryGetValue(type, out e))
        {
            // A missing type yields a new placeholder with id -1 and level 0. It is not stored in
            // the dictionary.
            e = new H2HEquipment(type, -1, 0);
        }
        return e;
    }
}
