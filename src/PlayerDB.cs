/*
 * Unity component that owns the team and player stores and serves as the main lookup point for
 * player data. LoadLists loads teams first, then loads players resolved against those teams,
 * reading the saved Players.xml cache unless told to overwrite and falling back to the bundled
 * asset. UpdatePlayers applies newer player text to the store and can persist it through SaveList.
 * Most other methods filter or delegate to the player store, while power and contact come from
 * ShardManager instead.
 */
using System;
using System.Collections.Generic;
using ObjectPersistence;
using System.IO;
using System.Linq;
using UnityEngine;


public class PlayerDB : MonoBehaviour
{
	public TextAsset playerXml;
    public TextAsset teamXml;

    private string playerBinFile;
    private PlayerStore playerStoreObject = new PlayerStore();
    private TeamStore teamStoreObject = new TeamStore();
    
    public int Version { get { return playerStoreObject.Version; } }
    public TeamStore TeamStore { get { return teamStoreObject; } }
   
    /// <summary>
    /// The cache path is set only here, so a LoadLists call made before Start passes a null path to
    /// File.Exists, which returns false, and the players load from the bundled asset.
    /// </summary>
    private void Start()
    {
        bool cms = ContentManagementSystem.CMS.Instance.UseLocalCMS;

        playerBinFile = ContentManagementSystem.CMS.GetDataPath("Players.xml");
    }

    public void Init(bool overwrite)
    {
        LoadLists( overwrite);
    }
    
    public void LoadLists(bool overwrite)
    {
        // Teams load before players because each player load receives teamStoreObject to resolve
        // its teams.
        teamStoreObject.LoadFromTextAsset( teamXml);

        if( !overwrite && File.Exists( playerBinFile))
        {
            // Any failure while reading the cached file falls back to the bundled XML, so a
            // corrupt cache does not stop loading.
            try
            {
                playerStoreObject.LoadFromFile(playerBinFile, teamStoreObject);
            }
            catch
            {
                playerStoreObject.LoadFromTextAsset(playerXml, teamStoreObject);
            }
        }
        else
        {
            playerStoreObject.LoadFromTextAsset(playerXml, teamStoreObject);
        }
    }

    public void FactoryReset()
    {
        LoadLists(true);
    }

    /// <summary>
    /// Reloads all data as a side effect. LoadLists already absorbs cache failures, so false comes
    /// only from exceptions in the team load or the bundled player load.
    /// </summary>
    public bool IsValid()
    {
        bool valid = true;

        try
        {
            Init(false);
        }
        catch (Exception)
        {
            valid = false;
        }

        return valid;
    }
    
    public void SaveList()
    {
        playerStoreObject.SaveToFile(playerBinFile);
    }

    /// <summary>
    /// Passes the teams so the updated players resolve against the current team store. With
    /// saveToDisk, the result is written to the cache path that LoadLists reads.
    /// </summary>
    public void UpdatePlayers(string text, int version, bool saveToDisk)
    {
        playerStoreObject.UpdatePlayers(text, version, teamStoreObject);

        if (saveToDisk)
        {
            SaveList();
        }
    }

    public List<Player> GetPlayers()
    {
        return playerStoreObject.GetPlayers();
    }

    /// <summary>
    /// Inactive players are always excluded. A limited-time player is kept only while one of its
    /// LTO periods is active, or when ShardManager reports the player as owned.
    /// </summary>
    public List<Player> GetAllAvailablePlayers()
    {
        var active = playerStoreObject.GetPlayers().Where(player =>
        {
            if (!player.Active) return false;
            
            if (player.IsLTO)
            {
                return player.LTOActive || ShardManager.Instance.IsItemOwned(ShardData.ShardType.Player, player.Id); 
            }
            
            return true;
        }).ToList();

        return active;
    }
   
    public Player GetRandomActivePlayer()
    {
        var actives = GetAllAvailablePlayers();

        // Unity's integer Random.Range excludes the maximum, so the index stays within the list.
        return actives[UnityEngine.Random.Range(0, actives.Count)];
    }

    public List<Player> GetPlayersByLeague(Team.eLeague league)
    {
        return playerStoreObject.GetPlayersByLeague( league);
    }

    /// <summary>
    /// Returns the players of the given year without those flagged PromoOnly.
    /// </summary>
    public List<Player> GetNonPromoPlayersByYear(int year)
    {
        var list = GetPlayersByYear(year);

        return list.Where(player => { return !player.PromoOnly; }).ToList();
    }

    public List<Player> GetPlayersByYear(int year)
    {
        return playerStoreObject.GetPlayersByYear( year);
    }

    /// <summary>
    /// Returns the active players of the given year without those flagged Champion.
    /// </summary>
    public List<Player> GetActiveNonChampPlayersByYear(int year)
    {
        var list = GetActivePlayersByYear(year);
        
        return list.Where(player => { return !player.Champion; }).ToList();
    }

    public List<Player> GetActivePlayersByYear(int year)
    {
        return playerStoreObject.GetActivePlayersByYear(year);
    }

    public List<Player> GetASGPlayersByYear(int year)
    {
        return playerStoreObject.GetPlayersByYear( year);
    }

    /// <summary>
    /// Collects each distinct LTOYear once and returns the years sorted ascending; players with
    /// years 2021, 2019 and 2021 give [2019, 2021].
    /// </summary>
    public List<int> GetAllLTOYears()
    {
        List<int> years = new List<int>();
        List<Player> ltoPlayers = playerStoreObject.GetAllLTOPlayers();

        foreach(Player player in ltoPlayers)
        {
            if(false == years.Contains(player.LTOYear))
            {
                years.Add(player.LTOYear);
            }
        }

        years.Sort();
        return years;
    }

    public List<Player> GetLTOPlayersByYear(int year)
    {
        return playerStoreObject.GetLTOPlayersByYear(year);
    }

    public List<Player> GetAllClassicPlayers()
    {
        return playerStoreObject.GetAllClassicPlayers();
    }

    public List<Player> GetPlaceholderPlayersByYear(int year)
    {
        return playerStoreObject.GetPlaceholderPlayersByYear(year);
    }

    public Player GetPlayer( int id)
    {
        return playerStoreObject.GetPlayerById( id);
    }

    public string GetPlayerName(int id)
    {
        return playerStoreObject.GetPlayerById(id).Name;
    }

    public string GetPlayerSpriteName(int id)
    {
        return playerStoreObject.GetPlayerById(id).IconSpriteName;
    }

    public int GetPlayerModel(int id)
    {
        return playerStoreObject.GetPlayerById(id).Model;
    }

    public int GetPlayerPower(int id)
    {
        // NOTE: CANT USE THIS METHOD DURING LOADING
        // USE ACTUAL VALUE FROM STORE AND CHECK FOR LTO

        return ShardManager.Instance.GetPlayerPower(id);
    }

    public int GetPlayerContact(int id)
    {
        // NOTE: CANT USE THIS METHOD DURING LOADING
        // USE ACTUAL VALUE FROM STORE AND CHECK FOR LTO

        return ShardManager.Instance.GetPlayerContact(id);
    }

    public ShardData.RarityType GetPlayerRarity(int id)
    {
        return GetPlayer(id).Rarity;
    }

    /// <summary>
    /// Returns "Right" when the store gives back no player for this id.
    /// </summary>
    public string GetPlayerHand(int id)
    {
        if (playerStoreObject == null || playerStoreObject.GetPlayerById(id) == null)
        {
            return "Right";
        }

        return playerStoreObject.GetPlayerById(id).Handedness;
    }

    public int GetPlayerTeamId(int id)
    {
        return playerStoreObject.GetPlayerById(id).Team.Id;
    }

    public string GetPlayerTeamShortName( int id)
    {
        return playerStoreObject.GetPlayerById(id).Team.ShortName;
    }

    /// <summary>
    /// Adds the player to its own team's roster before adding it to the store, so player.Team must
    /// already be set.
    /// </summary>
    public void AddPlayer(Player player)
    {
        player.Team.AddPlayer( player);
        playerStoreObject.AddPlayer( player);
    }

    public Team GetTeam(int id)
    {
        return teamStoreObject.GetTeamById(id);
    }

    /// <summary>
    /// Ids with no matching player are ignored. The sale is appended to the loaded player, and a
    /// later UpdatePlayer call on that player replaces it.
    /// </summary>
    public void AddPlayerSale(int id, SaleData sale)
    {
        Player player = playerStoreObject.GetPlayerById(id);

        if (player != null)
        {
            player.AddSale(sale);
        }
    }

    /// <summary>
    /// Works like AddPlayerSale for LTO periods, which decide LTOActive and whether
    /// GetAllAvailablePlayers keeps the player.
    /// </summary>
    public void AddPlayerLTOPeriod(int id, SaleData lto)
    {
        Player player = playerStoreObject.GetPlayerById(id);

        if(player != null)
        {
            player.AddLTOPeriod(lto);
        }
    }
}
