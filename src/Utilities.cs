/*
 * Shared static helpers: rating grades and colours, CSV parsing and joining, linear remapping,
 * string truncation, ordinals, time-left text, lookups into the stadium database and store,
 * currency sprite styling, and alpha fades.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObjectPersistence;
using UnityEngine;

public static class Utilities
{
	public static readonly Color blueOutline = new Color(0.05f, 0.24f, 0.47f, 1f);
	public static readonly Color brownOutline = new Color(0.36f, 0.2f, 0.05f, 1f);

	private static readonly int[] RATING_THRESHOLDS = { 2000, 1800, 1600, 1400, 1200, 1000 };
	private static readonly string[] RATING_GRADES = { "A+", "A", "B+", "B", "C+", "C", "D" };
	private static readonly Color[] RATING_COLORS = { new Color(1f, 0.84f, 0f), new Color(0.9f, 0.3f, 0.9f), new Color(0.2f, 0.5f, 1f), new Color(0.2f, 0.8f, 0.3f), new Color(0.9f, 0.6f, 0.2f), new Color(0.7f, 0.7f, 0.7f), new Color(0.5f, 0.35f, 0.25f) };

	private static int RatingIndex(int rating)
	{
		// Thresholds run from high to low, and the first one the rating reaches gives the index:
		// 1750 first reaches 1600, at index 2, giving B+. A rating below 1000 matches none and
		// falls to the last entry, D, which is why grades and colours have one more entry than the
		// thresholds.
		int index = Array.FindIndex(RATING_THRESHOLDS, threshold => rating >= threshold);
		return index < 0 ? RATING_GRADES.Length - 1 : index;
	}

	public static string GetRatingGrade(int rating)
	{
		return RATING_GRADES[RatingIndex(rating)];
	}

	public static Color GetRatingColor(int rating)
	{
		return RATING_COLORS[RatingIndex(rating)];
	}

	public static List<int> ParseCSVStringToIntList(string csvString)
	{
		// Spaces are stripped first, so "1, 2,3" gives 1, 2 and 3; an empty string gives an empty
		// list, and a trailing comma leaves an empty entry that int.Parse rejects.
		return ParseList(csvString.Replace(" ", string.Empty)).Select(int.Parse).ToList();
	}

	public static List<string> ParseList(string csvString)
	{
		return string.IsNullOrEmpty(csvString) ? new List<string>() : csvString.Split(',').ToList();
	}

	public static string ToCSV<T>(List<T> list)
	{
		return string.Join(",", list.Select(item => item.ToString()).ToArray());
	}

	public static float Remap(float value, float from1, float to1, float from2, float to2)
	{
		// Linear mapping with no clamping: Remap(5, 0, 10, 100, 200) gives 150, and 15
		// extrapolates to 250.
		return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
	}

	public static string RestrictLength(string text, int maxLength, bool addEllipsis)
	{
		if (string.IsNullOrEmpty(text) || text.Length <= maxLength)
		{
			return text;
		}
		// The ellipsis counts toward the limit: ("Baseball", 6, true) gives "Bas...", and a
		// maxLength under 3 gives only "...".
		return addEllipsis ? text.Substring(0, Math.Max(0, maxLength - 3)) + "..." : text.Substring(0, maxLength);
	}

	public static string ToOrdinal(this int number)
	{
		int lastTwo = number % 100;
		// 11, 12 and 13 take "th" whatever their last digit, so 111 gives 111th while 22 gives
		// 22nd.
		string suffix = (lastTwo >= 11 && lastTwo <= 13) ? "th" : (number % 10 == 1 ? "st" : number % 10 == 2 ? "nd" : number % 10 == 3 ? "rd" : "th");
		return number + suffix;
	}

	public static string GetTimeRemainingString(int minutes)
	{
		// Negative minutes count as 0m; 1500 gives "1d 1h", 90 gives "1h 30m" and 45 gives "45m".
		TimeSpan time = TimeSpan.FromMinutes(Math.Max(0, minutes));
		if (time.TotalDays >= 1)
		{
			return string.Format("{0}d {1}h", (int)time.TotalDays, time.Hours);
		}
		return time.TotalHours >= 1 ? string.Format("{0}h {1}m", (int)time.TotalHours, time.Minutes) : string.Format("{0}m", time.Minutes);
	}

	public static string CacheBustingUrlParameter()
	{
		return "?t=" + DateTime.UtcNow.Ticks;
	}

	public static string GetUniqueDeviceIdentifer()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public static int GetYearForStadium(int stadiumId)
	{
		StadiumDBData stadium = DatabaseManager.StadiumDB.GetStadiumById(stadiumId);
		// An unknown stadium id falls back to User.CURRENT_DERBY_YEAR.
		return stadium == null ? User.CURRENT_DERBY_YEAR : stadium.AllStarYear;
	}

	/// <summary>The store price of a stadium, empty while the store has not priced it.</summary>
	public static string GetStadiumPriceString(int stadiumId)
	{
		StadiumItem item = DatabaseManager.IAPManager.StadiumIAPs.StadiumItems.Find(si => si.StadiumID == stadiumId);
		return item == null || string.IsNullOrEmpty(item.DisplayPrice) ? string.Empty : item.DisplayPrice;
	}

	public static void UpdateSprite(UISprite sprite, Currency.Type type)
	{
		// Coins get the coin sprite and any other type the buck sprite; UpdateSpriteColor below
		// splits the same way.
		sprite.spriteName = type == Currency.Type.Coins ? "Button_Coin" : "Button_Buck";
	}

	public static void UpdateSpriteColor(UISprite sprite, Currency.Type type)
	{
		sprite.color = type == Currency.Type.Coins ? brownOutline : blueOutline;
	}

	public static void FadeIn(GameObject target)
	{
		TweenAlpha.Begin(target, 0.5f, 1f);
	}

	public static void FadeOutImmediately(GameObject target)
	{
		TweenAlpha.Begin(target, 0f, 0f);
	}
}
