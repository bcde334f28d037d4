using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObjectPersistence
{
/// <summary>
/// A structure to contain player and manager information.
/// It also provides lookup for contained players.
/// </summary>
public class Team
{
    public static Color AmericanColor = new Color(0.83f, 0.13f, 0.28f);
    /// <summary>
    /// Unity colour components run from 0 to 1, so byte values are divided by 255.
    /// </summary>
    public static Color NationalColor = new Color(19f / 255f, 57f / 255f, 87f / 255f);

    public enum eLeague
    {
        National,
        American
    }

    private int _id = -1;               // Id to this team.
    private string _name;               // Name of the team.
    private string _shortName;          // Short Name
    private string _location;           // City location of the team
    private eLeague _league = eLeague.American;         // The league which the team belongs.
    private List<Player> _players;      // A collection of players.
    private string _division;
    private string _asset;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="id">Team id.</param>
    /// <param name="name">Team name.</param>
    public Team(int id, string name, string shortName, string location, eLeague league, string division, string asset)
    {
        _id = id;
        _name = name;
        _shortName = shortName;
        _location = location;
        _league = league;
        _division = division;
        _asset = asset;
        // A null or empty asset falls back to the name without spaces, e.g. "Red Sox" gives
        // "RedSox". A null name then throws.
        if (string.IsNullOrEmpty(asset))
        {
            _asset = _name.Replace(" ", string.Empty);
        }
        _players = new List<Player>();
    }

    public int Id
    {
        get { return _id; }

        set{ _id = value; }
    }

    /// <summary>
    /// Name of the team.
    /// </summary>
    public string Name
    {
        get { return _name; }
    }

    public string ShortName
    {
        get { return _shortName; }
    }

    public string Location
    {
        get { return _location; }
    }

    /// <summary>
    /// The team league; American or National.
    /// </summary>
    public eLeague League
    {
        get { return _league; }
    }

    public string Division
    {
        get { return _division; }
    }

    public string Asset
    {
        get { return _asset; }
    }

    /// <summary>
    /// Copies the values from another team.
    /// </summary>
    /// <param name="team">Team being copied.</param>
    public void Copy(Team team)
    {
        // Short name, location and asset are not copied and keep their current values. The player
        // objects are shared with the source team, not duplicated.
        _id = team.Id;
        _name = team.Name;
        _league = team.League;
        _division = team.Division;
        // GetPlayers returns this list itself, so copying a team onto itself clears it and leaves
        // no players.
        _players.Clear();
        _players.AddRange(team.GetPlayers());
    }

    public string GetSpriteName()
    {
        if(!string.IsNullOrEmpty(_asset))
            return _asset;

        return _name.Replace(" ", string.Empty);
    }

    /// <summary>
    /// Returns the collection of players.
    /// </summary>
    /// <returns>A collection of the teams players.</returns>
    public List<Player> GetPlayers()
    {
        return _players;
    }

    /// <summary>
    /// Returns a player for the given id.
    /// </summary>
    /// <param name="id">Player id.</param>
    /// <returns>A player matching the id or null.</returns>
    public Player GetPlayerById(int id)
    {
        return _players.Find(player => player.Id == id);
    }

    /// <summary>
    /// Returns a collection of players matching the given name.
    /// </summary>
    /// <param name="name">Search criteria.</param>
    /// <returns>A collection of matching players.</returns>
    public List<Player> GetPlayersByName(string name)
    {
        return _players.FindAll(player => player.Name == name);
    }

    /// <summary>
    /// Returns a collection of all the players on the team.
    /// NOTE: The id specified should match this team, else an empty collection is returned.
    /// </summary>
    /// <param name="teamId">Team id.</param>
    /// <returns>A collection of all the players on the team, or an empty collection.</returns>
    public List<Player> GetPlayersByTeam(int teamId)
    {
        // Players with no team are skipped rather than throwing.
        return _players.FindAll(player => player.Team != null && player.Team.Id == teamId);
    }

    public List<Player> GetPlayersByTeam(Team team)
    {
        return GetPlayersByTeam(team.Id);
    }

    /// <summary>
    /// Adds or updates new player. The player Id is used as the reference. If the Id
    /// exists it will update the player.
    /// </summary>
    /// <param name="player">The player being added/updated.</param>
    public void AddPlayer(Player player)
    {
        // If a player with this id is already stored, that stored object takes the new values and
        // the passed instance is not kept. The list stays free of duplicate ids only while players
        // are added through here.
        Player storedPlayer = _players.Find(splayer => splayer.Id == player.Id);

        if (storedPlayer != null)
        {
            storedPlayer.Copy(player);
        }
        else
        {
            _players.Add(player);
        }
    }

    /// <summary>
    /// Removes a player from the collection based on their Id.
    /// </summary>
    /// <param name="playerId">Player id.</param>
    public void RemovePlayer(int playerId)
    {
        // Every player with this id is removed. An unknown id does nothing.
        _players.RemoveAll(storedPlayer => (storedPlayer.Id == playerId));
    }

    /// <summary>
    /// Removes a player from the teams collection.
    /// </summary>
    /// <param name="player">Player being removed.</param>
    public void RemovePlayer(Player player)
    {
        RemovePlayer(player.Id);
    }
}
}
