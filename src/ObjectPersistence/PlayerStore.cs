/*
 * Keeps the in-memory list of Player objects and moves it to and from an XML document whose root
 * is Players, with a version attribute and one Player element per player. Loading from an
 * encrypted file and loading from a text asset both go through one parser that links each player
 * to a Team taken from a TeamStore, so that store must already hold the teams before any load.
 * UpdatePlayers merges a newer document into the existing list and keeps existing Player objects
 * by id. SaveToFile writes the list back in the same layout the loaders read. The lookup methods
 * filter the shared list and return the same Player instances it holds.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace ObjectPersistence
{
public class PlayerStore{
	#region Instantiation
		public PlayerStore(){
			_players = new List<Player>();
		}
	#endregion Instantiation

	#region Member Variables
		private List<Player> 	_players 	= null;
		/// <summary>
		/// Stays -1 until a document is loaded; a loaded document with no version attribute sets it
		/// to 0.
		/// </summary>
		private int 			_version 	= -1;
	#endregion Member Variables

	#region Accessors
		public int Version { get { return _version; } }
	#endregion Accessors

	#region Internal functions

		/// <summary>
		/// Creates a Player from its element, registers it with the team, then calls ChangeTeam on
		/// it with that same team; both load paths use this for players not already in the store.
		/// </summary>
		private Player playerAddedToTeam(XElement playerElement, Team team)
		{
			Player p = new Player(playerElement, team);
			team.AddPlayer(p);
			p.ChangeTeam(team);

			return p;
		}

		/// <summary>
		/// Returns one past the largest stored id, or 0 when the store is empty; with ids 3 and 7
		/// stored it returns 8, and gaps below the largest id are never reused.
		/// </summary>
		private int getNextId()
		{
			int largest = -1;
			if (_players.Count() > 0)
				largest = _players.Select(player => player.Id).Max();

			return largest+1;
		}

		private void LoadFromDocument(XDocument document, TeamStore teamStore)
		{
			// A document without a Players root leaves root null, and the next line then throws.
			XElement 	root = document.Element(XName.Get("Players"));
			_version = root.Attribute(XName.Get("version")) == null ? 0 : int.Parse(root.Attribute(XName.Get("version")).Value);
			// Pairs every Player element with every team and keeps only the pairs whose team id
			// equals the element's Team value. A player whose team is missing from the TeamStore
			// is dropped, and a player matching two teams with the same id is created twice. A
			// Player element with no Team child throws. The result replaces the whole list.
			_players = root.Elements(XName.Get("Player"))
							.SelectMany(
								playerElement => teamStore.GetTeams(),
								(playerElement, team) => new { playerElement, team }
							)
							.Where(a => a.team.Id == Convert.ToInt32(a.playerElement.Element(XName.Get("Team")).Value))
							.Select(a => playerAddedToTeam(a.playerElement, a.team))
							.ToList();
		}
	#endregion Internal functions

	#region Public functions
		public void LoadFromFile	( string pathToFile, TeamStore teamStore )
		{
			XDocument document = Encryption.DecryptAndLoadXDocument( pathToFile );
			LoadFromDocument( document, teamStore );
		}

		public void LoadFromTextAsset 	( TextAsset asset, TeamStore store )
		{
			XDocument document = XDocument.Parse( asset.text );
			LoadFromDocument( document, store );
		}


		/// <summary>
		/// Merges only when the given version differs from the stored one; the stored version then
		/// becomes this argument, not any attribute inside the text.
		/// </summary>
		public void UpdatePlayers(string text, int version, TeamStore teamStore)
		{
			if (version != _version)
			{
				XDocument document = XDocument.Parse(text);
				// The old list is copied so existing players can still be found by id after the
				// live list is cleared. The rebuilt list follows the order of the new document and
				// leaves out players the document no longer lists.
				List<Player> previousPlayers = new List<Player>(_players);
				_players.Clear();
				IEnumerable<XElement> playerElements = document.Element(XName.Get("Players")).Elements(XName.Get("Player"));
				foreach (XElement playerElement in playerElements)
				{
					int playerId = Convert.ToInt32(playerElement.Attribute("id").Value);
					int teamId = Convert.ToInt32(playerElement.Element(XName.Get("Team")).Value);
					Team team = teamStore.GetTeamById(teamId);
					// Reusing the stored object keeps references held elsewhere pointing at the
					// updated player.
					Player player = previousPlayers.Find(x => x.Id == playerId);
					if (player != null)
					{
						player.UpdatePlayer(playerElement, team);
						_players.Add(player);
					}
					else
					{
						Player p = playerAddedToTeam(playerElement, team);
						_players.Add(p);
					}
				}
				_version = version;
			}
		}

		/// <summary>
		/// Every player needs a Team, because its id is read for the Team element.
		/// </summary>
		public void SaveToFile 	( string pathToFile )
		{
			List<XElement> playerElements = _players.Select(player => XmlSerializePlayer(player)).ToList();

			XDocument document = getTemplateDocument();
			// The version attribute is written before the players, in the shape LoadFromDocument
			// reads.
			document.Element(XName.Get("Players")).Add(new XAttribute(XName.Get("version"), _version.ToString()));
			document.Element(XName.Get("Players")).Add(playerElements.ToArray());

			Encryption.EncryptAndSaveXDocument( document, pathToFile );
		}

		private XDocument getTemplateDocument() {
			return new XDocument(
					new XDeclaration("1.0", "utf-8", "yes"),
						new XElement(XName.Get("Players"))
					)
			;
		}

        /// <summary>
        /// The id attribute and the Team child are what LoadFromDocument and UpdatePlayers read
        /// back; whatever PlayerStat.Serialize returns is added as further content.
        /// </summary>
        private XElement XmlSerializePlayer(Player player)
        {
            return new XElement( XName.Get("Player"),
                new XAttribute( XName.Get("id"), player.Id ),
                new XAttribute( XName.Get("active"), player.Active? "1" : "0" ),
                new XElement( XName.Get("Name"), player.Name),
                new XElement( XName.Get("AllStarGame"), player.AllStarGame),
                new XElement( XName.Get("BirthDate"), player.BirthDate ),
                new XElement( XName.Get("Debut"), player.DebutDate ),
                new XElement( XName.Get("Ht"), player.Height ),
                new XElement( XName.Get("Wt"), player.Weight ),
                new XElement( XName.Get("Handedness"), player.Handedness),
                new XElement( XName.Get("BirthPlace"), player.BirthPlace ),
                new XElement( XName.Get("Number"), player.Number ),
                new XElement( XName.Get("Team"), player.Team.Id ),
                new XElement( XName.Get("Model"), player.Model),
				new XElement( XName.Get("Material"), player.SkinTone),
                new XElement( XName.Get("Power"), player.Power ),
                new XElement( XName.Get("Contact"), player.Contact ),
                new XElement( XName.Get("Cost"), player.Cost),
                ObjectPersistence.PlayerStat.Serialize( player.Stats ),
                new XElement( XName.Get("CustomUniform"), player.CustomUniform ),
				new XElement( XName.Get("AssetBundle"), player.AssetBundle ? "true" : "false" ),
				new XElement(XName.Get("Head"), player.Head)
            );
        }

		/// <summary>
		/// Returns the store's own list, so any change the caller makes changes the store.
		/// </summary>
		public List<Player> GetPlayers()
		{
			return _players;
		}

		public List<Player> GetPlayersByLeague(Team.eLeague league)
        {
            return _players.FindAll(player => player.Team.League == league);
		}

		public List<Player> GetPlayersByYear(int year)
		{
			return _players.FindAll(player => player.AllStarGame == year);
		}
		
		/// <summary>
		/// An inactive player still counts when the active user owns them.
		/// </summary>
		public List<Player> GetActivePlayersByYear(int year)
		{
			return _players.FindAll(player => player.AllStarGame == year && (player.Active || DatabaseManager.ActiveUser.OwnsPlayer(player.Id)));
		}

		public List<Player> GetAllClassicPlayers()
		{
			return _players.FindAll(player => player.IsClassic);
		}
		
		public List<Player> GetAllLTOPlayers()
		{
			return _players.FindAll(player => player.IsLTO);
		}

		public List<Player> GetLTOPlayersByYear(int year)
		{
			return _players.FindAll(player => player.IsLTO && player.LTOYear == year && !player.IsClassic);
		}
		
		public List<Player> GetPlaceholderPlayersByYear(int year)
		{
			return _players.FindAll(player => player.AllStarGame == year && player.IsPlaceholder);
		}

		public Player GetPlayerById(int id)
		{
			return _players.Find(player => player.Id == id);
		}

		public List<Player> GetPlayersByName(string name)
		{
			return _players.FindAll(player => player.Name.Equals(name));
		}

		public List<Player> GetPlayersByNumber(int number)
		{
			return _players.FindAll(player => player.Number == number);
		}

		public List<Player> GetPlayersByTeam(int teamId)
		{
			// Players without a team are skipped here, while the league lookup reads Team
			// directly.
			return _players.FindAll(player => player.Team != null && player.Team.Id == teamId);
		}
		
		public List<Player> GetPlayersByTeam(Team team)
		{
			return GetPlayersByTeam(team.Id);
		}

        /// <summary>
        /// If the id is already stored, the new data is copied into the stored object and no second
        /// entry is added. Otherwise a negative id is replaced by getNextId, so with ids 0 to 4
        /// stored, a player with id -1 becomes 5.
        /// </summary>
        public void AddPlayer(Player player)
        {
			Player p = _players.Find(splayer => splayer.Id == player.Id);
			if (p != null)
			{
				p.Copy(player);
				return;
			}
			if (player.Id < 0)
			{
				player.Id = getNextId();
			}
            _players.Add(player);
        }

		public void RemovePlayer(int playerId)
		{
			// Removes every entry with that id; an unknown id changes nothing.
			_players.RemoveAll(storedPlayer => storedPlayer.Id == playerId);
		}

		public void RemovePlayer(Player player)
		{
			RemovePlayer(player.Id);
		}
	#endregion Public functions
}
}
