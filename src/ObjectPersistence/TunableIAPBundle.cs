/*
 * Reads a purchasable bundle's contents from XML attributes. Id is required. The currency amounts
 * are optional, as are the comma-separated id lists for stadiums, players, bats, gloves and
 * cleats, and the list of pack names. An absent attribute leaves its amount at zero or its list
 * null, so callers must null-check each list before use.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace ObjectPersistence
{
	public class TunableIAPBundle
	{
		public readonly int Id;
		public readonly bool Active; 

		public readonly DateTime StartDate;
		public readonly DateTime EndDate;

		public int SeltaLor;
		public int Coins;

		public List<int> Stadiums;
		public List<int> Players;
		public List<int> Bats;
		public List<int> Gloves;
		public List<int> Cleats;
		public List<string> Packs;


		public TunableIAPBundle(XElement element)
		{
			// A missing Id attribute makes this line throw, so Id is required.
			Id = Convert.ToInt32(element.Attribute("Id").Value);

			// Set to true for every bundle; no attribute affects it.
			Active = true;

			if(element.Attribute("SeltaLor") != null)
			{
				SeltaLor = Convert.ToInt32(element.Attribute("SeltaLor").Value);
			}

			if(element.Attribute("Coins") != null)
			{
				Coins = Convert.ToInt32(element.Attribute("Coins").Value);
			}

			if(element.Attribute("Stadiums") != null)
			{
				Stadiums = ParseCSVStringToIntList(element.Attribute("Stadiums").Value);
			}

			if(element.Attribute("Players") != null)
			{
				Players = ParseCSVStringToIntList(element.Attribute("Players").Value);
			}

			if(element.Attribute("Bats") != null)
			{
				Bats = ParseCSVStringToIntList(element.Attribute("Bats").Value);
			}

			if(element.Attribute("Gloves") != null)
			{
				Gloves = ParseCSVStringToIntList(element.Attribute("Gloves").Value);
			}

			if(element.Attribute("Cleats") != null)
			{
				Cleats = ParseCSVStringToIntList(element.Attribute("Cleats").Value);
			}

			if(element.Attribute("Packs") != null)
			{
				Packs = ParseCSVStringToStringList(element.Attribute("Packs").Value);
			}
		}

		public override string ToString()
		{
			// Shows EndDate under the label Expiration.
			return string.Format("[TunableIAPBundle] Id:{0}, Expiration:{1}, Active: {2}", Id, EndDate, Active);
		}
		
		/// <summary>
		/// Delegates to the shared Utilities parser.
		/// </summary>
		public static List<int> ParseCSVStringToIntList(string csvString)
		{
			return Utilities.ParseCSVStringToIntList(csvString);
		}

		/// <summary>
		/// Splits on commas only and keeps spaces and empty entries, so "a, b," yields "a", " b"
		/// and "".
		/// </summary>
		public static List<string> ParseCSVStringToStringList(string csvString)
		{
			return csvString.Split(new char[]{','}).ToList<string>();
		}
	}
}
