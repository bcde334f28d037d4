/*
 * Schedules device local notifications from two sources: tunable notifications in
 * DatabaseManager's tunable data and the active user's stored event notifications.
 * SetupLocalNotifications does its work at most once per process, guarded by a static flag. It
 * clears the PlayerPrefs markers and queues a reminder three days ahead. It then schedules each
 * tunable notification that ShouldNotificationBeScheduled accepts, marks it under the key prefix
 * plus its Id, and schedules every event notification. CreateEventNotification stores a new event
 * notification for the user and schedules it at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NotificationsManager : MonoBehaviour {
	
	private static bool localNotificationsSetup = false;
	private static NotificationsManager instance = null;
	
	private const string NOTIF_KEY_PERFIX = "LocalNotification";

	private List<int> notificationIds = new List<int>();
	
	private static byte[] deviceTokenBytes;
 
	private static string DeviceToken
	{
		// BitConverter.ToString yields dash-separated hex pairs, so bytes 0x0A,0xFF become "0A-FF"
		// and then "0AFF".
		get{ return BitConverter.ToString(deviceTokenBytes).Replace("-", string.Empty); }
	}
	
	public static NotificationsManager Instance {
		get { return instance; }
	}

	public static bool LocalNotificationsSetup {
		get { return localNotificationsSetup; }
	}

	// Use this for initialization
	void Awake() {
		instance = this;
	}
	
	// Update is called once per frame
	void Update() {
	}

	private static void AskForNotificationPermission() {
	}

	private static void ClearAllNotifications() {
		ResetAppBadgeIcon();
		foreach (ObjectPersistence.TunableLocalNotification notification in DatabaseManager.TunableDB.TunableData.Notifications) {
			// Deleting each listed notification's marker key makes that notification eligible
			// again in ShouldNotificationBeScheduled.
			string playerPrefKey = NOTIF_KEY_PERFIX+notification.Id.ToString();
			if (PlayerPrefs.HasKey(playerPrefKey)) {
				PlayerPrefs.DeleteKey(playerPrefKey);
			}
		}
	}

	// Called so that there's a minimum of reminders sent out when offline for a long time...
	private static void ScheduleTourneyNotifInThreeDays() {
		ScheduleLocalNotification(DateTime.Now.AddDays(3f), "Home Run Derby", "Today's Daily Tournament is in full swing. Join in and see how you match up!", -1);
	}

	public static void SetupLocalNotifications() {
		if (localNotificationsSetup) {
			return;
		}

		AskForNotificationPermission();
		ClearAllNotifications();
		ScheduleTourneyNotifInThreeDays();

		List<ObjectPersistence.TunableLocalNotification> notifications = DatabaseManager.TunableDB.TunableData.Notifications;
		// ClearAllNotifications has just removed every listed marker, so the PlayerPrefs check
		// here only excludes a later entry whose Id repeats an earlier one in this same pass.
		foreach (ObjectPersistence.TunableLocalNotification notification in DatabaseManager.TunableDB.TunableData.Notifications) {
			if (!ShouldNotificationBeScheduled(notification)) {
				continue;
			}
			ScheduleLocalNotification(notification.DisplayDate, notification.Title, notification.Body, notification.Id);
			// Storing away that this notification has been sent, since they're not repeating.
			string playerPrefKey = NOTIF_KEY_PERFIX + notification.Id.ToString();
			// Only the key's presence is tested, through HasKey; the stored "1" itself is not
			// compared.
			PlayerPrefs.SetString(playerPrefKey, "1");
		}

		// Custom local notifications here.
		foreach (EventNotification notification in DatabaseManager.ActiveUser.EventNotifications) {
			ScheduleLocalNotification(notification.fireDate, notification.alertAction, notification.alertBody, notification.id);
		}

		// Set only after all scheduling finishes, so if anything above throws, the next call runs
		// the whole setup again.
		localNotificationsSetup=true;
	}

	public static void CreateEventNotification(DateTime fireDate, string body) {
		EventNotification notification = new EventNotification();
		// Range with int arguments excludes the upper bound, so ids fall between 1 and 999999998.
		notification.id = UnityEngine.Random.Range (1, 999999999);
		notification.fireDate = fireDate;
		notification.alertAction = "Home Run Derby";
		notification.alertBody = body;
		DatabaseManager.ActiveUser.AddEventNotification (notification);
		DatabaseManager.UserDb.SaveList ();

		ScheduleLocalNotification(notification.fireDate, notification.alertAction, notification.alertBody, notification.id);
	}

	public static void ClearEventNotificationByFireDate(DateTime fireDate) {
		EventNotification foundNotification = DatabaseManager.ActiveUser.GetEventNotificationByFireDate(fireDate);
		if (foundNotification != null) {
			DatabaseManager.ActiveUser.RemoveNotification(foundNotification);
		}
	}

	public static void OutputNotifications() {
	}

	public static void ScheduleLocalNotification(DateTime dateTime, string alertTitle, string alertText, int id=-1) {
	}
		
	private static void ResetAppBadgeIcon() {
	}
	
	private void OnApplicationQuit() {
		ResetAppBadgeIcon();
	}

	private static bool ShouldNotificationBeScheduled(ObjectPersistence.TunableLocalNotification notification)
	{
		bool haveSchedulerNotification = false;
		string playerPrefKey = NOTIF_KEY_PERFIX+notification.Id.ToString();
		if (PlayerPrefs.HasKey(playerPrefKey)) {
			haveSchedulerNotification = true;
		}

		// A notification qualifies only when Active and its DisplayDate is still later than the
		// local current time.
		bool fireDateAppropriate = notification.Active && notification.DisplayDate > DateTime.Now;
		// A Platforms value of 0 matches every platform; otherwise the enum member's name must
		// equal ContentManagementSystem.CMS.platform exactly, including case.
		bool platformAppropriate = ((int)notification.Platforms == 0 || notification.Platforms.ToString().Equals(ContentManagementSystem.CMS.platform));
		
		bool shouldGetScheduled = fireDateAppropriate && platformAppropriate && !haveSchedulerNotification;
		
		return shouldGetScheduled;
	}
}
