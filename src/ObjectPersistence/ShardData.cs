/*
 * Holds one shard record (type, rarity, id, level and count) and converts it to and from XML, JSON
 * and an SFSObject. ToXml writes the type name as the element name and the other values as
 * attributes, and CreateFromXmlData reads that shape back through ParseType and ParseRarity.
 * Failed parses are logged and fall back to defaults instead of throwing. ToSFSObject sends both
 * enums as integers, so reordering either enum changes what those numbers mean.
 */
using UnityEngine;
using System;
using System.Xml.Linq;
using Sfs2X.Entities.Data;

namespace ObjectPersistence
{
	[System.Serializable]
	public class ShardData
	{
		public enum ShardType
		{
			Player = 0,
			Bat,
			Glove,
			Cleat,
			Boost,
			Equipment,
			SeltaLor,
			Coins,
			Stadium,
			Wildcard,
			Uniform,
			None,
			Unknown
		}
		
		/// <summary>
		/// New or unparsed records default to Player and Common, the zero members of each enum.
		/// </summary>
		public ShardType Type;
		public RarityType Rarity;
		
		public int Id; //player or equipment
		public int Level;//player or equipment
		public int Shards;
		
		public XElement ToXml()
		{
			return new XElement(Type.ToString(),
			                    new XAttribute("id", Id),
			                    new XAttribute("level", Level),
			                    new XAttribute("shards", Shards),
			                    new XAttribute("rarity", Rarity.ToString())
			                    );
		}

		public SFSObject ToSFSObject()
		{
			SFSObject sfsObject = SFSObject.NewInstance();
			
			// The enums are cast to their integer values, so Glove sends 2 and Epic sends 2.
			sfsObject.PutInt("type", (int) Type);
			sfsObject.PutInt("rarity", (int) Rarity);
			sfsObject.PutInt("id", Id);
			sfsObject.PutInt("level", Level);
			sfsObject.PutInt("shards", Shards);
			return sfsObject;
			
		}

		/// <summary>
		/// Rarity is not compared, so two shards that differ only in rarity still match.
		/// </summary>
		public bool Matches(ShardData other)
		{
			if(other == null)
				return false;

			return (other.Type == Type && other.Id == Id 
				&& other.Level == Level && other.Shards == Shards);

		}
		
		public static ShardData CreateFromXmlData(XElement xmlElement)
		{
			ShardData shardData = new ShardData();
	
			// A null element yields Player, Common and zero for every number.
			if(xmlElement == null)
				return shardData;

			try 
			{
				shardData.Type = ParseType(xmlElement.Name == null ? string.Empty : xmlElement.Name.ToString(), ShardType.Player);
				shardData.Rarity = ParseRarity( xmlElement.Attribute("rarity") == null ? string.Empty : xmlElement.Attribute("rarity").Value );
				
				// A missing attribute throws here and is caught below, which leaves that field and
				// the fields after it at zero. A non-numeric value makes TryParse store 0.
				Int32.TryParse(xmlElement.Attribute("id").Value, out shardData.Id);
				Int32.TryParse(xmlElement.Attribute("level").Value, out shardData.Level);
				Int32.TryParse(xmlElement.Attribute("shards").Value, out shardData.Shards);
				
			} 
			catch (Exception exception) 
			{
				Debug.Log ("Parsing error: " + exception.Message);
			}
			
			return shardData;
		}
		
		/// <summary>
		/// JsonUtility fills public fields by name and needs the Serializable attribute on the
		/// class.
		/// </summary>
		public static ShardData FromJson(string json)
		{
			return JsonUtility.FromJson<ShardData>(json);
		}
		
		public string ToJson()
		{
			return JsonUtility.ToJson(this);
		}
		
		public override string ToString ()
		{
			return string.Format ("[ShardData: Type={0}, Id={1}, Level={2}, Shards={3}, Rarity={4}]", 
			                      Type, Id, Level, Shards,Rarity);
		}

		public enum RarityType
		{
			Common = 0,
			Rare,
			Epic,
			Legend,
			Classic,
			Unknown,
			Super_Legendary
		}
		
		public static RarityType ParseRarity( string rarityString )
		{
			try
			{
				// Enum.Parse is case-sensitive and also accepts numeric text, so "2" gives Epic.
				// An empty string throws, which yields Common.
				return (RarityType)Enum.Parse(typeof(RarityType), rarityString);
			}
			catch(Exception)
			{
				Debug.LogError("Cannot parse rarity: "+ rarityString);
				return RarityType.Common;
			}
		}
		
		public static ShardType ParseType( string typeString, ShardType defaultType = ShardType.Player )
		{
			try
			{
				return (ShardType)Enum.Parse(typeof(ShardType), typeString);
			}
			catch(Exception)
			{
				Debug.LogError("Cannot parse type: "+ typeString);
				return defaultType;
			}
		}

		/// <summary>
		/// Only Bat, Glove and Cleat count, so the Equipment member itself returns false.
		/// </summary>
		public static bool IsEquipmentType( ShardData.ShardType type )
		{
			return (type == ShardData.ShardType.Bat ||
			        type == ShardData.ShardType.Glove ||
			        type == ShardData.ShardType.Cleat);
		}
	}
}
