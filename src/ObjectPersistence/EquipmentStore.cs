/*
 * Keeps bats, cleats and gloves in three in-memory lists and moves them to and from XML rooted at
 * CYVERA/Equipment. Loading from an encrypted file or a Unity text asset replaces all three lists
 * and the version. UpdateFromXml merges server XML into the existing lists by id, and only when
 * the incoming version differs. SaveToFile writes the lists and version back through encryption.
 * Lookups return new list copies or the first item that matches an id.
 */
using UnityEngine;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System;

namespace ObjectPersistence {
	public class EquipmentStore : IEquipmentProvider {
		public enum eEquipmentType {
			Bat,
			Cleat,
			Glove,
			None,
			Any
		};
		
		List<IEquipment> m_bats;
		List<IEquipment> m_cleats;
		List<IEquipment> m_gloves;

		/// <summary>
		/// Stays -1 until a load or update sets it, so the first UpdateFromXml call with any other
		/// version number always merges.
		/// </summary>
		int _version = -1;
		
		public EquipmentStore() {
			m_bats = new List<IEquipment>();
			m_cleats = new List<IEquipment>();
			m_gloves = new List<IEquipment>();
		}
		
		public int Version
		{
			get { return _version; }
		}
		
		static IEquipment createEquipmentFromElement( XElement equipmentElement, eEquipmentType type )
		{
			return new Equipment( equipmentElement, type );
		}
		
		#region Xml Data
		
		public static EquipmentStore.eEquipmentType ParseEquipmentType(string equipmentString) {
			try {
				// Names must match exactly, so "Bat" gives Bat, while "bat", null or an unknown
				// name throws and falls back to None; numeric text such as "2" parses to the
				// member with that value.
				return (EquipmentStore.eEquipmentType)Enum.Parse(typeof(EquipmentStore.eEquipmentType), equipmentString);
			} catch (Exception) {
				return EquipmentStore.eEquipmentType.None;
			}
		}
		
		void LoadFromDocument( XDocument document )
		{
			// A missing version attribute counts as 0; non-numeric text makes int.Parse throw
			// before any list is replaced.
			_version = (document.Element("CYVERA")
				.Element("Equipment").Attribute("version") == null) ? 0 :
					int.Parse( document.Element("CYVERA")
					          .Element("Equipment").Attribute("version").Value);
			
			var equipmentElements = document.Element("CYVERA").Elements("Equipment");
			
			// Only the first Bats container is read, and First throws if none exists; the new list
			// replaces the old one wholesale, so earlier entries are discarded.
			m_bats = equipmentElements.Elements( "Bats" ).First().Elements( "Bat" ).Select( equipmentElement => createEquipmentFromElement( equipmentElement, EquipmentStore.eEquipmentType.Bat ) ).ToList();
			m_cleats = equipmentElements.Elements( "Cleats" ).First().Elements( "Cleat" ).Select( equipmentElement => createEquipmentFromElement( equipmentElement, EquipmentStore.eEquipmentType.Cleat ) ).ToList();
			m_gloves = equipmentElements.Elements( "Gloves" ).First().Elements( "Glove" ).Select( equipmentElement => createEquipmentFromElement( equipmentElement, EquipmentStore.eEquipmentType.Glove ) ).ToList();
		}
		
		public void LoadFromFile( string pathToFile )
		{
			XDocument document = Encryption.DecryptAndLoadXDocument(pathToFile);
			LoadFromDocument( document );
		}

		public void LoadFromTextAsset (TextAsset asset)
		{
			var document = XDocument.Parse(asset.text);
			LoadFromDocument( document );
		}	
		
		
		public void UpdateFromXml(string text, int version) {
			
			// we will only change the store if the server has a new version of equipment
			if(version != _version) {
				XDocument document = XDocument.Parse(text);	
				
				var equipmentElement = document.Element("CYVERA")
					.Element("Equipment");
				
				// A missing container yields null here, and the Elements() call on it below
				// throws.
				var equipmentTypeElements = new XElement[]
				{
					equipmentElement.Element("Bats"),
					equipmentElement.Element("Cleats"),
					equipmentElement.Element("Gloves")
				};
				
				var equipmentTypes = new eEquipmentType[] { eEquipmentType.Bat, eEquipmentType.Cleat, eEquipmentType.Glove};
				
				for(int i = 0 ; i < equipmentTypeElements.Length ; i++) {
			
					// Takes every child element whatever its name, not just Bat, Cleat or Glove.
					var equipmentElements = equipmentTypeElements[i].Elements();
					
					foreach( XElement equipElement in equipmentElements ){
						// A missing id attribute throws here; items merged so far stay changed,
						// but _version is not advanced because it is assigned after the loop.
						int id = Convert.ToInt32 (equipElement.Attribute("id").Value);
						IEquipment foundEquipment = GetEquipmentById( id, equipmentTypes[i] );
						if( foundEquipment != null ){
							// Existing items are updated in place and nothing is ever removed, so
							// ids absent from the server XML survive.
							foundEquipment.Update( equipElement );
						}else{
							//if it doesn't exist add it to our list
							IEquipment newEquipment = createEquipmentFromElement( equipElement, equipmentTypes[i] );
							if( equipmentTypes[i] == eEquipmentType.Bat ){
								m_bats.Add( newEquipment );
							}else if( equipmentTypes[i] == eEquipmentType.Cleat ){
								m_cleats.Add( newEquipment );
							}else{
								m_gloves.Add( newEquipment );
							}
						}
					}
				}
				
				
				_version = version;
			}
		}
		
		public void SaveToFile( string pathToFile ) {
			
			XElement[] batsSerialized = m_bats.Select( bat => XmlSerializeEquipment( bat, eEquipmentType.Bat ) ).ToArray();
			XElement[] cleatsdSerialized = m_cleats.Select( cleat => XmlSerializeEquipment( cleat, eEquipmentType.Cleat ) ).ToArray();
			XElement[] glovesdSerialized = m_gloves.Select( glove => XmlSerializeEquipment( glove, eEquipmentType.Glove ) ).ToArray();
			
			XDocument document = getTemplateDocument();
			// Written as an attribute so LoadFromDocument can read it back as the version.
			document.Element("CYVERA").Element("Equipment").Add( new XAttribute("version", _version.ToString()));
			document.Element("CYVERA").Element("Equipment").Add( new XElement("Bats", batsSerialized));
			document.Element("CYVERA").Element("Equipment").Add( new XElement("Cleats", cleatsdSerialized));
			document.Element("CYVERA").Element("Equipment").Add( new XElement("Gloves", glovesdSerialized));
			
			Encryption.EncryptAndSaveXDocument(document, pathToFile);
		}

		private XDocument getTemplateDocument() {
			return new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
			    new XElement("CYVERA",
				         new XElement("Equipment")));
		}
		
		/// <summary>
		/// The element name comes from type.ToString(), so it matches the Bat, Cleat and Glove
		/// names that LoadFromDocument reads. Both casts require each stored item to be the
		/// concrete Equipment class.
		/// </summary>
		XElement XmlSerializeEquipment(IEquipment equipment, eEquipmentType type) {
			return
				new XElement(type.ToString(),
					         new XAttribute("id", equipment.Id),
				             new XElement("Name", equipment.Name),
				             new XElement("Power", equipment.Power),
				             new XElement("Contact", equipment.Contact),
				             new XElement("Cost", ((Equipment)equipment).BaseCost),
				             new XElement("CostType", equipment.CostType.ToString()),
				             new XElement("AssetBundle",equipment.AssetBundle ? "true" : "false"),
				             new XElement("Rarity", equipment.Rarity.ToString()),
				             new XElement("Sales", ((Equipment)equipment).Sales.Select(sale => sale.ToXml())));
		}
		
		
		#endregion // Xml Data
		
		/// <summary>
		/// Returns a list of the specified type
		/// </summary>
		/// <param name="type">Type.</param>
		public List<IEquipment> GetEquipment( eEquipmentType type )
		{
			// Any type other than Bat or Cleat, including None and Any, selects the glove list.
			// The copy is a new list holding the same item references, so adding to or removing
			// from it leaves the store unchanged.
			if( type == EquipmentStore.eEquipmentType.Bat ){
				return m_bats.Select( bat => bat ).ToList ();
			}else if( type == EquipmentStore.eEquipmentType.Cleat ){
				return m_cleats.Select( cleat => cleat ).ToList ();
			}else{
				return m_gloves.Select( glove => glove ).ToList ();
			}
		}
		
		/// <summary>
		/// Returns the equipment of a given type with the given cyvera equip id
		/// </summary>
		/// <returns>The equipment by identifier.</returns>
		/// <param name="id">Identifier.</param>
		public IEquipment GetEquipmentById( int id, eEquipmentType type )
		{
			if( type == EquipmentStore.eEquipmentType.Bat ){
				// Returns null when no id matches; with duplicate ids, the first in list order
				// wins. As above, None and Any search the gloves.
				return m_bats.Where( bat => bat.Id == id ).ToList ().FirstOrDefault();
			}else if( type == EquipmentStore.eEquipmentType.Cleat ){
				return m_cleats.Where( cleat => cleat.Id == id ).ToList ().FirstOrDefault();
			}else{
				return m_gloves.Where( glove => glove.Id == id ).ToList ().FirstOrDefault();
			}
		}
		
		/// <summary>
		/// The per-type getters below only fix the type argument of GetEquipmentById or
		/// GetEquipment.
		/// </summary>
		public IEquipment GetBat( int id ){
			return GetEquipmentById( id, EquipmentStore.eEquipmentType.Bat );
		}
		
		public List<IEquipment> GetBats(){
			return GetEquipment( EquipmentStore.eEquipmentType.Bat );
		}
		
		public IEquipment GetCleat( int id ){
			return GetEquipmentById( id, EquipmentStore.eEquipmentType.Cleat );
		}		
		
		public List<IEquipment> GetCleats(){
			return GetEquipment( EquipmentStore.eEquipmentType.Cleat );
		}
		
		public IEquipment GetGlove( int id ){
			return GetEquipmentById( id, EquipmentStore.eEquipmentType.Glove );
		}		
		
		public List<IEquipment> GetGloves(){
			return GetEquipment( EquipmentStore.eEquipmentType.Glove );
		}
	}
}
