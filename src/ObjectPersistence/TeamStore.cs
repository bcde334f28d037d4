/*
 * Keeps an in-memory list of Team records and converts it to and from an XML document whose CYVERA
 * root holds a Teams element of Team elements. Each load replaces the whole list, whether it comes
 * from a parsed document, a Unity TextAsset, a file, or a coroutine that reads the file in chunks
 * before parsing. CreateTeam and AddTeam hand out ids one above the current maximum. AddTeam with
 * an id already stored copies into that record instead of adding a second one. Queries return new
 * lists, but the Team objects in them are the same instances the store holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectPersistence
{
    public class TeamStore
    {
        private List<Team> _teams;

        public TeamStore() { _teams = new List<Team>(); }

        /// <summary>
        /// Writes the id and short name as attributes and the league as its enum name;
        /// createTeamFromElement reads back exactly this layout.
        /// </summary>
        private static XElement XmlSerializeTeam(Team team)
        {
            return new XElement("Team",
                new XAttribute("id", team.Id),
                new XElement("Name",
                    new XAttribute("short", team.ShortName),
                    team.Name),
                new XElement("Location", team.Location),
                new XElement("Division", team.Division),
                new XElement("League", team.League.ToString()),
                new XElement("Asset", team.Asset));
        }

        /// <summary>
        /// Throws if any element or attribute is absent, if the id text is not an integer, or if
        /// the League text is not an eLeague name.
        /// </summary>
        private static Team createTeamFromElement(XElement teamElement)
        {
            return new Team(Convert.ToInt32(teamElement.Attribute("id").Value),
                teamElement.Element("Name").Value,
                teamElement.Element("Name").Attribute("short").Value,
                teamElement.Element("Location").Value,
                (Team.eLeague)(Enum.Parse(typeof(Team.eLeague), teamElement.Element("League").Value)),
                teamElement.Element("Division").Value,
                teamElement.Element("Asset").Value);
        }

        private static XDocument getTemplateDocument()
        {
            // create the new document.
            return new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"),
                new XComment("Team storage"),
                new XElement("CYVERA", 
                    new XElement("Teams")));
        }

        /// <summary>
        /// Ids 3, 7 and 5 give 8, and an empty list gives 1; gaps below the maximum are never
        /// reused.
        /// </summary>
        private int getNextId()
        {
            int nextId = 0;

            if (_teams.Count() > 0)
            {
                nextId = _teams.Select(team => team.Id).Max();
            }

            return nextId + 1;
        }

        public void LoadFromDocument(XDocument document)
        {
            // Only the first Teams element is read, and a missing root or Teams element throws.
            // Teams held before the call are discarded.
            _teams = document.Element("CYVERA").Elements("Teams").First().Elements("Team").Select(createTeamFromElement).ToList();
        }

        public Team CreateTeam(
            string name,
            string shortName,
            string location,
            Team.eLeague league,
            string division,
            string asset)
        {
            Team newTeam = new Team(getNextId(), name, shortName, location, league, division, asset);

            AddTeam(newTeam);

            return newTeam;
        }

        public void LoadFromTextAsset(TextAsset asset)
        {
            LoadFromDocument(XDocument.Parse(asset.text, LoadOptions.None));
        }

        public void LoadFromFile(string pathToFile)
        {
            LoadFromDocument(XDocument.Load(pathToFile, LoadOptions.None));
        }

        /// <summary>
        /// Reads at most 10240 characters per step and yields after each step, spreading the file
        /// read over frames. Parsing and loading then happen in a single step, so the old list
        /// stays in place until the last chunk is read.
        /// </summary>
        public IEnumerator LoadAsCoroutine(string pathToFile)
        {
            var buffer = new char[1024 * 10];
            StringBuilder fileText = new StringBuilder();
            XDocument teamsDocument = null;

            var fileReader = new StreamReader(pathToFile);
            while (fileReader.Peek() > -1)
            {
                Array.Clear(buffer, 0, 1024 * 10);
                int charsRead = fileReader.Read(buffer, 0, 1024 * 10);
                fileText.Append(buffer, 0, charsRead);
                yield return null;
            }
            fileReader.Close();
            fileReader.Dispose();

            teamsDocument = XDocument.Parse(fileText.ToString(), LoadOptions.None);
            LoadFromDocument(teamsDocument);
        }

        public void SaveToFile(string pathToFile)
        {
            // A fresh template is built for every save, so the written file holds only the current
            // list, replacing any earlier content at that path.
            List<XElement> cyveraTeams = _teams.Select(XmlSerializeTeam).ToList();
            XDocument teamDoc = getTemplateDocument();
            teamDoc.Element("CYVERA").Element("Teams").Add(cyveraTeams.ToArray());
            teamDoc.Save(pathToFile);
        }

        public Team GetTeamById(int id)
        {
            // Returns null when no team has this id.
            return _teams.Where(team => team.Id == id).ToList().FirstOrDefault();
        }

        public List<Team> GetTeams()
        {
            return _teams.Select(team => team).ToList();
        }

        public List<Team> GetTeamsByName(string name)
        {
            return _teams.Where(team => team.Name == name).ToList();
        }

        public List<Team> GetTeamsByLocation(string location)
        {
            return _teams.Where(team => team.Location == location).ToList();
        }

        public List<Team> GetTeamsByLeague(Team.eLeague league)
        {
            return _teams.Where(team => team.League == league).ToList();
        }

        public List<Team> GetTeamsByDivision(string division)
        {
            return _teams.Where(team => team.Division == division).ToList();
        }

        public void AddTeam(Team team)
        {
            // check for duplicate and replace if found (only record we have to do this for now)
            Team storedTeam = _teams.Where(candidate => candidate.Id == team.Id).ToList().FirstOrDefault();
            // The stored object keeps its identity and takes the new values, so references held
            // elsewhere see the update. The object passed in is not stored.
            if (storedTeam != null)
            {
                storedTeam.Copy(team);
            }
            else
            {
                // no ID assigned? assign out an id, then add
                if (team.Id < 0)
                {
                    // A negative id marks an unassigned team. Ids of zero or above are kept as
                    // given, even if they exceed the next generated id.
                    team.Id = getNextId();
                }

                _teams.Add(team);
            }
        }

        public void RemoveTeam(int teamId)
        {
            // Removes every team with this id; an unknown id changes nothing.
            _teams.RemoveAll(team => team.Id == teamId);
        }

        public void RemoveTeam(Team team)
        {
            RemoveTeam(team.Id);
        }
    }
}
