/*
 * Keeps the season definitions in static lists shared across the program: Init loads them from an
 * XML document, AddSeasonFromSFS adds one received from the server, and lookups return a season by
 * id or the first active one. Only seasons active at the moment they are added are stored, and a
 * season whose id is already stored replaces the stored one. SeasonsXML writes a Seasons root with
 * Season children, a layout Init can read back.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using System;
using System.Linq;
using System.Xml.Linq;
using ObjectPersistence;
using UnityEngine;

public class SeasonPassManager
{
    /// <summary>
    /// Init does not clear this list, so seasons stored earlier stay until replaced by id, even
    /// after they end.
    /// </summary>
    private static List<Season> _allSeasons = new List<Season>();
    public static List<string[]> TutorialMessages = new List<string[]>();

    /// <summary>
    /// XDocument.Parse throws on malformed text; seasons that fail to read come back null and
    /// TryAddSeason skips them.
    /// </summary>
    public static void Init(string seasonsXml)
    {
        var doc = XDocument.Parse(seasonsXml);
        var seasons = doc.Root;

        var seasonItems = new List<Season>();
        if (seasons.Elements("Season") != null)
        {
            seasonItems = seasons.Elements("Season").Select(Season.FromXml).ToList();
        }

        foreach (var si in seasonItems)
        {
            TryAddSeason(si);
        }

        // The message list is replaced only when the element is present; each Message needs both
        // title and message attributes and is stored as a two-item array, title first.
        if (seasons.Element("TutorialMessages") != null)
        {
            TutorialMessages.Clear();
            foreach (var tutorialMessage in seasons.Element("TutorialMessages").Elements("Message"))
            {
                if (tutorialMessage.Attribute("title") != null && tutorialMessage.Attribute("message") != null)
                {
                    string[] data = {tutorialMessage.Attribute("title").Value, tutorialMessage.Attribute("message").Value};
                    TutorialMessages.Add(data);
                }
            }
        }
    }

    /// <summary>
    /// Null seasons are skipped silently; inactive ones are logged and dropped.
    /// </summary>
    private static void TryAddSeason(Season season)
    {
        if (season != null && season.IsActive())
        {
            if (!SeasonExists(season))
            {
                _allSeasons.Add(season);
                Debug.LogFormat("Season {0}/{1} added", season.id, season.name);
            }
            else
            {
                var matchingSeason = _allSeasons.FirstOrDefault(seas => seas.id == season.id);
                var index = _allSeasons.IndexOf(matchingSeason);
                if (matchingSeason != null && index >= 0 && index < _allSeasons.Count)
                {
                    _allSeasons[index] = season;
                    Debug.LogFormat("Season {0}/{1} updated", season.id, season.name);
                }
                else
                {
                    Debug.LogFormat("Count: {0}, index: {1}", _allSeasons.Count, index);
                }
            }
        }//IsActive
        else if (season != null)
        {
            Debug.LogFormat("Season {0}/{1} NOT added", season.id, season.name);
        }
    }

    public static XElement SeasonsXML() {
        XElement voucherColl = new XElement("Seasons");
        
        foreach(var season in _allSeasons) {
            voucherColl.Add(season.ToXml());
        }

        return voucherColl;
    }

    public static void AddSeasonFromSFS(ISFSObject sfs)
    {
        var season = Season.FromSFS(sfs);
        TryAddSeason(season);
    }

    private static bool SeasonExists(Season season)
    {
        var founded = _allSeasons.FirstOrDefault(seas => seas.id == season.id);
        return founded != null;
    }

    /// <summary>
    /// The first active season in the order stored, or null if none is active.
    /// </summary>
    public static Season GetActiveSeason()
    {
        return _allSeasons.FirstOrDefault(season => season.IsActive());
    }

    public static Season GetSeason(int seasonId)
    {
        return _allSeasons.FirstOrDefault(season => season.id == seasonId);
    }
}//SeasonPassManager
