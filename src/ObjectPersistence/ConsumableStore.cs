/*
 * Loads a catalog of consumable items from XML, which can come from an encrypted file, a text
 * asset or a raw string. It keeps passive and active items in two lists and can write them back to
 * an encrypted file. ConsumableStore turns each consumable element into a Consumable, whose Update
 * reads every field, and UpdateFromXml reuses Update to refresh items in place by id. A load
 * method must run first: UpdateFromXml, SaveToFile and the lookups use the lists without null
 * checks.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace ObjectPersistence
{
	/// <summary>
	/// Holds one catalog entry. The id is fixed at construction, and every other field is replaced
	/// whenever Update runs.
	/// </summary>
	public class Consumable : IConsumable
	{
	    private readonly int m_id = -1;
	    private string m_name;
	    private string m_iconName;
	    private string m_description;
	    private string[] m_descShort;
	    private int m_power;
	    private int m_contact;
	    private ConsumableStore.eEffect m_effect;
	    private bool m_arcadeOnly;
	    private int m_goodForNumGames = 1; // How many games is this item useable for, defaults to 1
	    private int m_duration = -1;
		private ConsumableStore.eDurationType m_durationType;
	    private int m_cost;
	    private Currency.Type m_costType;
	    private ConsumableStore.eType m_type;
	    private ShardData.RarityType m_rarity;
	    private List<SaleData> m_sales;
	    
	    /// <summary>
	    /// Reads the id attribute before delegating to Update. If the element has no id attribute,
	    /// this throws a NullReferenceException.
	    /// </summary>
	    public Consumable( XElement element, ConsumableStore.eType type) 
	    {
	    	m_id = Convert.ToInt32(element.Attribute("id").Value);
	        Update( element, type );
	    }
	    
	    /// <summary>
	    /// Every child element here is required except Sales and Rarity; a missing one throws on
	    /// its Value. Enum names go through Enum.Parse without ignoring case, so they must match
	    /// the enum spelling exactly.
	    /// </summary>
	    public void Update(XElement element, ConsumableStore.eType type)
	    {
	    	m_name = element.Element("Name").Value;
			m_iconName = element.Element("Icon").Value;
			m_description = element.Element("Description").Value;
			m_descShort = new string[] { element.Element("Desc1").Value, element.Element("Desc2").Value };
			m_power = Convert.ToInt32(element.Element("Power").Value);
			m_contact = Convert.ToInt32(element.Element("Contact").Value);
			m_effect = (ConsumableStore.eEffect)Enum.Parse(typeof(ConsumableStore.eEffect), element.Element("Effect").Value);
			// The flag is read as an integer first, so any non-zero value counts as true: "1" or
			// "2" give true and "0" gives false.
			m_arcadeOnly = Convert.ToBoolean(Convert.ToInt32(element.Element("ArcadeOnly").Value));
			m_goodForNumGames = Convert.ToInt32(element.Element("GoodForNumGames").Value);
            m_duration = Convert.ToInt32(element.Element("Duration").Value);
			m_durationType = (ConsumableStore.eDurationType)Enum.Parse(typeof(ConsumableStore.eDurationType), element.Element("DurationType").Value);
			m_cost = Convert.ToInt32(element.Element("Cost").Value);
			m_costType = (Currency.Type)Enum.Parse(typeof(Currency.Type), element.Element("CostType").Value);
	        m_type = type;
	        // When there is no Sales element, the field gets an empty list rather than null.
	        m_sales = (element.Element("Sales") == null) ? new List<SaleData>() : SaleData.ParseSaleList( element.Element("Sales") );
	        // When there is no Rarity element, the item defaults to Common.
	        m_rarity = (element.Element("Rarity") == null) ? ShardData.RarityType.Common : Player.ParseRarity( element.Element("Rarity").Value );
	    }
	    
	    public int Id
	    {
	    	get { return m_id; }
	    }
	    
	    public string Name
	    {
	    	get { return m_name; }
	    }
	    
	    public string IconName
	    {
	    	get { return m_iconName; }
	    }
	    
	    public string Description
	    {
	    	get { return m_description; }
	    }
	    
	    public string[] DescShort
	    {
	    	get { return m_descShort; }
	    }
	    
	    public int Power
	    {
	    	get { return m_power; }
	    }
	    
	    public int Contact
	    {
	    	get { return m_contact; }
	    }
	    
	    public ConsumableStore.eEffect Effect
	    {
	    	get { return m_effect; }
	    }
	    
	    public bool ArcadeOnly
	    {
	    	get { return m_arcadeOnly; }
	    }
	    
	    public int GoodForNumGames
	    {
	    	get { return m_goodForNumGames; }
	    }
	    
	    public int Duration
	    {
	    	get { return m_duration; }
	    }
	    
	    public ConsumableStore.eDurationType DurationType
	    {
	    	get { return m_durationType; }	
	    }
	    
	    public int Cost
	    {
	    	// Returns the active sale's price when there is one. BaseCost always returns the
	    	// undiscounted price.
	    	get { return ( IsOnSale ) ? Sale.SalePrice : m_cost; }
	    }
	    
	    public Currency.Type CostType
	    {
	    	get { return m_costType; }
	    }
	    
	    public ConsumableStore.eType Type
	    {
	    	get { return m_type; }
	    }
	    
	    public ShardData.RarityType Rarity { get { return m_rarity; } }

	    public int BaseCost { get { return m_cost; } }

	    public List<SaleData> Sales { get { return m_sales; } }
	    
	    public bool IsOnSale
	    {
	    	get { return ( Sale != null && Sale.IsActive ); }
	    }
	    
	    /// <summary>
	    /// Returns the first active sale in list order. For sales [inactive, A active, B active] it
	    /// returns A. It returns null when the list is empty or no sale is active.
	    /// </summary>
	    public SaleData Sale 
	    {
	        get
	        {
	            if (m_sales == null || m_sales.Count == 0)
	            {
	                return null;
	            }
	            else
	            {
	                foreach (SaleData curSale in m_sales)
	                {
	                    if (curSale.IsActive)
	                    {
	                        return curSale;
	                    }
	                }

	                return null; // No active sales found
	            }
	        }
	    }
	}
	
	/// <summary>
	/// Owns the passive and active lists plus a catalog version, and handles loading, incremental
	/// updating, saving and id lookup.
	/// </summary>
	public class ConsumableStore
	{
	    private List<IConsumable> m_passives;
	    private List<IConsumable> m_actives;
	    /// <summary>
	    /// Stays -1 until a load runs, and a load sets it to 0 when the root has no version
	    /// attribute. UpdateFromXml compares against this value.
	    /// </summary>
	    private int _version = -1;
	    
	    public int Version
	    {
	    	get { return _version; }	
	    }
	    
	    public enum eType
	    {
	    	Passive = 0,
	    	Active = 1
	    }
	    
	    public enum eDurationType
	    {
	    	None = 0,
	    	Hits = 1,
	    	Time = 2,
	    	Swings = 3, 
	    	Pitches = 4,
			Special = 5
	    }
	    
		public enum eEffect
		{
		    None = 0,
		    PWRCONBoost = 1,
		    X2Coins = 2, 
		    X3Coins = 3,
		    EagleEye = 4, 
		    NoFouls = 5,
		    SlowerPitch = 6,
		    BiggerBat = 7,
		    ShowPitch = 8,
		    GuaranteedHR = 9, 
		    PitchDownMiddle = 10,
		    PWRCONBoostPercent = 11,
		}
	    
		public ConsumableStore()
		{
		}
		
		private static IConsumable createConsumableFromElement(XElement consumableElement, eType type)
		{
			return new Consumable(consumableElement, type);
		}
		
	    public void LoadFromFile( string pathToFile )
	    {
	        var document = Encryption.DecryptAndLoadXDocument(pathToFile);
	        LoadFromDocument(document);
	    }
	    
	    private void LoadFromDocument(XDocument document)
	    {
	    	// A version attribute that is not numeric makes int.Parse throw a FormatException.
	    	_version = (document.Element("Consumables").Attribute("version") == null) ? 0 : int.Parse(document.Element("Consumables").Attribute("version").Value);
			// Only children named Consumable under Passives are read, and each becomes a Passive
			// item.
			m_passives = document.Element("Consumables")
					.Elements("Passives").Elements("Consumable")
					.Select((consumableElement) => { return createConsumableFromElement(consumableElement, eType.Passive); }).ToList();
			// Because this uses Elements throughout, a document with no Actives section yields an
			// empty list instead of throwing.
			m_actives = document.Elements("Consumables").Elements("Actives").Elements("Consumable").Select((consumableElement) => { return createConsumableFromElement(consumableElement, eType.Active); }).ToList();
	    }
	    
		public void LoadFromTextAsset(TextAsset asset)
		{
		    var document = XDocument.Parse(asset.text);
		    LoadFromDocument(document);
		}
		
		/// <summary>
		/// Skips the text entirely when its version equals the stored one. Any other version is
		/// applied, including a lower one. Items missing from the text are kept, not removed.
		/// </summary>
		public void UpdateFromXml(string text, int version)
		{
			if ( version != _version )
			{
				var document = XDocument.Parse(text);
				var consumables = document.Element ("Consumables");
				// Both Passives and Actives must be present; a missing one leaves null in this
				// array, and reading its children then throws.
				var rootElements = new XElement[] {
					consumables.Element("Passives"),
					consumables.Element("Actives")
				};
				// Kept parallel to rootElements, so index 0 means Passive and index 1 means
				// Active.
				var types = new eType[] { eType.Passive, eType.Active };
                for (int rootElementIdx = 0; rootElementIdx < rootElements.Length; rootElementIdx++) 
				{
					var rootElement = rootElements[rootElementIdx];
					// Takes every child element whatever its name, whereas LoadFromDocument only
					// reads elements named Consumable.
					var consumableElementsInRoot = rootElement.Elements();
					
					foreach (XElement consumableElement in consumableElementsInRoot) 
					{
						int id = Convert.ToInt32(consumableElement.Attribute("id").Value);
						// The lookup searches both lists, so a known id is updated in place. It
						// stays in the list it was first added to, even if Update gives it the
						// other Type.
						IConsumable consumable = GetConsumableById(id);
						if ( consumable != null )
						{
							consumable.Update( consumableElement, types[rootElementIdx] );
						} 
						else
						{
							IConsumable newConsumable = createConsumableFromElement(consumableElement, types[rootElementIdx]);
							if ( types[rootElementIdx] == eType.Passive )
							{
								m_passives.Add( newConsumable );
							}
							else
							{
								m_actives.Add( newConsumable );
							}
						}
					}
				}
				
				// The version is recorded only after every element is processed. If an exception
				// occurs partway, earlier changes stay applied under the old version.
				_version = version;
			}
		}
		
	    /// <summary>
	    /// Serializes both lists and stamps the current version on the root, producing the
	    /// structure LoadFromDocument reads. It then encrypts and writes the document to the path.
	    /// </summary>
	    public void SaveToFile( string pathToFile )
	    {
			var passiveElements = m_passives.Select((passive) => XmlSerializeConsumable(passive, eType.Passive)).ToArray();
	        var activeElements = m_actives.Select((active) => XmlSerializeConsumable(active, eType.Active)).ToArray();
	        
	        var document = getTemplateDocument();
	        
	        // Create the document    
	        document.Element("Consumables").Add(new XAttribute("version", _version.ToString()));
	        document.Element("Consumables").Add(new XElement("Passives", passiveElements));
	        document.Element("Consumables").Add(new XElement("Actives", activeElements));
	        
	        var secureDocument = document;
	
	        Encryption.EncryptAndSaveXDocument(secureDocument, pathToFile);
	    }
	    
	    XDocument getTemplateDocument()
	    {
	        return new XDocument(
	            new XDeclaration("1.0", "utf-8", "yes"), 
	            new XElement("Consumables")
	        );
	    }
	    
	    /// <summary>
	    /// The cast means any IConsumable that is not a Consumable throws an InvalidCastException.
	    /// BaseCost is written instead of Cost, so a sale discount is never saved as the price.
	    /// ArcadeOnly is written as "1" or "0" to match how Update parses it.
	    /// </summary>
	    private XElement XmlSerializeConsumable( IConsumable consumable, eType type )
	    {
	        var stored = (Consumable)consumable;
	        var element = new XElement("Consumable",
	            new XAttribute("id", consumable.Id),
	            new XElement("Name", consumable.Name),
	            new XElement("Icon", consumable.IconName),
	            new XElement("Description", consumable.Description),
	            new XElement("Desc1", consumable.DescShort[0]),
	            new XElement("Desc2", consumable.DescShort[1]),
	            new XElement("Power", consumable.Power),
	            new XElement("Contact", consumable.Contact),
	            new XElement("Effect", consumable.Effect.ToString()),
	            new XElement("ArcadeOnly", consumable.ArcadeOnly ? "1" : "0"),
	            new XElement("GoodForNumGames", consumable.GoodForNumGames),
				new XElement("Duration", consumable.Duration),
				new XElement("DurationType", consumable.DurationType.ToString()),
				new XElement("Cost", stored.BaseCost),
				new XElement("CostType", consumable.CostType.ToString()),
				new XElement("Rarity", stored.Rarity.ToString()),
				new XElement("Sales", stored.Sales.Select(sale => sale.ToXml()))
	        );

	        return element;
	    }
	    
	    /// <summary>
	    /// Returns the store's own list, so changes a caller makes to it also change the store.
	    /// </summary>
	    public List<IConsumable> GetPassives()
	    {
	    	return m_passives;
	    }
	    
	    public List<IConsumable> GetActives()
	    {
	    	return m_actives;
	    }
	    
	    /// <summary>
	    /// Passives are searched first, so an id present in both lists returns the passive item.
	    /// Returns null when neither list has the id.
	    /// </summary>
	    public IConsumable GetConsumableById( int id )
	    {
	        IConsumable consumable = m_passives.Find(x => x.Id == id);
	        if (consumable == null)
	        {
	            consumable = m_actives.Find(x => x.Id == id);
	        }
	        return consumable;
	    }
	}
}
