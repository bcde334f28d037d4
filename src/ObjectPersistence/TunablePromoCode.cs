/*
 * Parses a promo code's rewards from XML. The Id is required. The expiration and the Active flag
 * derived from it, currency amounts, item id lists, image, social code and pack are optional.
 * Missing lists stay null and missing amounts stay zero. Active is computed once at construction,
 * so an instance kept past its expiration still reports true.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System.Globalization;
using System;
using UnityEngine;

namespace ObjectPersistence
{
	public class TunablePromoCode
	{
		public readonly string Id;
		public readonly bool Active;
		public readonly DateTime Expiration;

		public int SeltaLor;
		public int Coins;

		public List<int> Stadiums;
		public List<int> Players;
		public List<int> Bats;
		public List<int> Gloves;
		public List<int> Cleats;

		public PackData.PackType PackType;
		public string PackName;

		public string ImageName;

		public string SocialCode;
		public bool IsSocial;

		public TunablePromoCode(XElement element)
		{
			Id = element.Attribute("Id").Value;

			// A missing Expiration defaults to one day after the current UTC time, which makes the
			// code active. CompareTo compares ticks only, so the parsed time is treated as UTC.
			Expiration = element.Attribute("Expiration") == null ? DateTime.UtcNow.AddDays(1) : Convert.ToDateTime(element.Attribute("Expiration").Value, new CultureInfo("en-US"));
			Active = Expiration.CompareTo(DateTime.UtcNow) > 0;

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

			if(element.Attribute("ImageName") != null)
			{
				ImageName = element.Attribute("ImageName").Value;
			}

			if(element.Attribute("SocialCode") != null)
			{
				SocialCode = element.Attribute("SocialCode").Value;
				// IsSocial turns true whenever the attribute exists, even if its value is empty.
				IsSocial = true;
			}

			if(element.Attribute("PackType") != null)
			{
				// PackName is read only when PackType is present. Without PackType the type is
				// None and PackName stays null.
				PackType = PackData.ParsePackLevel(element.Attribute("PackType").Value);

				if(element.Attribute("PackName") != null)
				{
					PackName = element.Attribute("PackName").Value;
				}
			}
			else
			{
				PackType = PackData.PackType.None;
			}
		}

		public override string ToString()
		{
			return string.Format("[TunablePromoCode] Id:{0}, Expiration:{1}, Active: {2}", Id, Expiration, Active);
		}

		/// <summary>
		/// Removes spaces, splits on commas, and converts each piece. A piece that fails is logged
		/// and skipped rather than aborting. For example, "1, x,3" gives [1,3] and one error. An
		/// empty string gives an empty list plus one error for the empty piece.
		/// </summary>
		public static List<int> ParseCSVStringToIntList( string csvString )
		{
			List<int> workingList = new List<int>();
			//first clean out any spaces in the original string
			csvString = csvString.Replace( " ", string.Empty );
			string[] keyArray = csvString.Split( new char[] { ',' } );

			foreach( string idString in keyArray )
			{
				try
				{
					workingList.Add( Convert.ToInt32( idString ) );
				}
				catch( System.Exception e )
				{
					UnityEngine.Debug.LogError( "Unable to parse to int: " + idString + " - " + e.Message );
				}
			}

			return workingList;
		}
	}
}
