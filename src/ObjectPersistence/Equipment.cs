/*
 * Holds one piece of equipment read from a content XML element. The constructor fixes the id and
 * type and then calls Update, which refills every other field and can be called again with a newer
 * element for the same item. Optional elements fall back to empty text, null colours, Common
 * rarity or no sales. The price shown is the first active sale's when there is one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectPersistence {
	public class Equipment : IEquipment {
		private readonly int m_id;
		private readonly EquipmentStore.eEquipmentType m_type;
		private string m_name;
		private string m_description;
		private int m_power;
		private int m_contact;
		private int m_cost;
		private Currency.Type m_costType;
		private bool m_assetBundle;
		private bool m_promoOnly;
		private string m_year;
		private string m_overrideTexture;
		private Color[] m_maskColors;
		private ShardData.RarityType m_rarity;
		private List<SaleData> m_sales;

		public Equipment(XElement element, EquipmentStore.eEquipmentType type) {
			m_id = Convert.ToInt32(element.Attribute("id").Value);
			m_type = type;
			Update(element);
		}

		public void Update(XElement element) {
			// The id attribute and the Name, Power, Contact, Cost and CostType elements must
			// exist; the others may be missing.
			m_name = element.Element("Name").Value;
			m_description = Text(element, "Description");
			m_power = Convert.ToInt32(element.Element("Power").Value);
			m_contact = Convert.ToInt32(element.Element("Contact").Value);
			m_cost = Convert.ToInt32(element.Element("Cost").Value);
			// The text must name a Currency.Type member, because Enum.Parse is case-sensitive
			// here.
			m_costType = (Currency.Type)Enum.Parse(typeof(Currency.Type), element.Element("CostType").Value);
			// Only the exact lowercase text true sets these flags; True or 1 read as false.
			m_assetBundle = Text(element, "AssetBundle") == "true";
			m_promoOnly = Text(element, "PromoOnly") == "true";
			m_year = Text(element, "Year");
			m_overrideTexture = Text(element, "OverrideTexture");
			// A missing MaskColors element gives null, while one with no Color children gives an
			// empty array.
			m_maskColors = (element.Element("MaskColors") == null) ? null : element.Element("MaskColors").Elements("Color").Select(c => ParseColor(c.Value)).ToArray();
			m_rarity = (element.Element("Rarity") == null) ? ShardData.RarityType.Common : ShardData.ParseRarity(element.Element("Rarity").Value);
			m_sales = (element.Element("Sales") == null) ? new List<SaleData>() : SaleData.ParseSaleList(element.Element("Sales"));
		}

		private static string Text(XElement element, string name) {
			return (element.Element(name) == null) ? string.Empty : element.Element(name).Value;
		}

		private static Color ParseColor(string hex) {
			// The leading # is optional. Example: FF8000 gives rgb 0xFF8000, so red is 255/255 =
			// 1, green 128/255 ≈ 0.502 and blue 0. Alpha is always 1.
			int rgb = int.Parse(hex.TrimStart('#'), NumberStyles.HexNumber);
			return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
		}

		private SaleData Sale {
			// When several sales are active at once, the first in list order wins; null entries
			// are skipped.
			get { return m_sales.FirstOrDefault(sale => sale != null && sale.IsActive); }
		}

		public int Id { get { return m_id; } }
		public EquipmentStore.eEquipmentType Type { get { return m_type; } }
		public string Name { get { return m_name; } }
		public string Description { get { return m_description; } }
		public int Power { get { return m_power; } }
		public int Contact { get { return m_contact; } }
		/// <summary>
		/// Cost is the active sale price when there is one, while BaseCost keeps the listed price.
		/// </summary>
		public int Cost { get { return IsOnSale ? Sale.SalePrice : m_cost; } }
		public int BaseCost { get { return m_cost; } }
		public List<SaleData> Sales { get { return m_sales; } }
		public Currency.Type CostType { get { return m_costType; } }
		public bool IsOnSale { get { return Sale != null; } }
		public bool AssetBundle { get { return m_assetBundle; } }
		public bool PromoOnly { get { return m_promoOnly; } }
		public string Year { get { return m_year; } }
		public string OverrideTexture { get { return m_overrideTexture; } }
		public Color[] MaskColors { get { return m_maskColors; } }
		public ShardData.RarityType Rarity { get { return m_rarity; } }
	}
}
