/*
 * Asks the active user to rate the app, at most once every DaysBetween days and only after the
 * launch countdown has run out. Otherwise it calls onClosed at once. OK opens the store page and
 * Later restarts the countdown at Launches. Any other answer marks the app as rated so the user is
 * never asked again. Each answer is logged and saved before onClosed runs.
 */
using System;
using System.Collections.Generic;
using ObjectPersistence;
using UnityEngine;

public static class AppReviewManager
{
	public static void TryShowAppReviewPopup(Action onClosed)
	{
		User user = DatabaseManager.ActiveUser;
		TunableAppRating rating = DatabaseManager.TunableDB.TunableData.AppRating;
		if (user.HasRatedApp || user.CountUntilAskRate > 0 || TimeUtil.Now() < user.LastRateMessageTime.AddDays(rating.DaysBetween))
		{
			onClosed();
			return;
		}
		// The time is stamped before the popup opens, so the wait starts even if no answer ever
		// comes.
		user.LastRateMessageTime = TimeUtil.Now();
		RateAppPopup popup = PopupFactory.CreateRateAppPopup("Enjoying Home Run Derby? Please take a moment to rate it!");
		popup.GetResult(result =>
		{
			popup.Close();
			string option = FlurryEvents.RateApp_Never;
			if (result == PopupResult.OK)
			{
				option = FlurryEvents.RateApp_Now;
				user.HasRatedApp = true;
				Application.OpenURL("market://details?id=" + Application.identifier);
			}
			else if (result == PopupResult.Later)
			{
				option = FlurryEvents.RateApp_NotNow;
				user.CountUntilAskRate = rating.Launches;
			}
			else
			{
				user.HasRatedApp = true;
			}
			FlurryEvents.LogEvent(FlurryEvents.RateApp, new Dictionary<string, string> { { FlurryEvents.RateAppOption, option } });
			DatabaseManager.UserDb.SaveList();
			onClosed();
		});
	}
}
