/*
 * Plain holder for a backup snapshot of currency amounts and owned-item id lists, with defaults
 * and no other behaviour.
 */
using System.Collections.Generic;

public class UserBackupData
{
    /// <summary>
    /// Starts with zero amounts and empty lists, so no list is null unless a setter assigns null.
    /// </summary>
    public UserBackupData()
    {
        Currency = 0;
        SeltaLor = 0;
        Tickets = 0;
        PlayersOwned = new List<int>();
        BatsOwned = new List<int>();
        CleatsOwned = new List<int>();
        GlovesOwned = new List<int>();
        StadiumsOwned = new List<int>();
    }

    public int Currency { get; set; }

    public int SeltaLor { get; set; }

    public int Tickets { get; set; }

    public List<int> PlayersOwned { get; set; }

    public List<int> BatsOwned { get; set; }

    public List<int> CleatsOwned { get; set; }

    public List<int> GlovesOwned { get; set; }

    public List<int> StadiumsOwned { get; set; }
}
