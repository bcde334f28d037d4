/*
 * Tracks an unopened card pack's unlock timer. It holds the pack type and name, the unlock length,
 * and a flat early-unlock cost that is prorated by the minutes left once the timer runs. Starting
 * the timer or cutting its time changes unlockStartTime or unlockLength, reschedules the ready
 * notification through NotificationsManager, and refreshes the matching *String fields.
 * UpdateTimeStampsFromDataStrings reads those strings back into the typed fields. Rewards come
 * from pack config (CreatePackReward) or from saved XML (DeserializeFromXmlAtIndex), and
 * SerializeToXML writes them out.
 */
using System;
using System.Xml.Linq;
using UnityEngine;
using ObjectPersistence;

[System.Serializable]
public class PackReward
{
	public PackData.PackType packType;
	public string packName;
	public TimeSpan unlockLength;
	public int earlyUnlockCost;
	public int timeReductionCount;
	/// <summary>
	/// These strings mirror unlockLength, unlockStartTime and lastTimeReduction in the current
	/// culture's ToString format. Every method that changes one of the typed fields rewrites its
	/// string too.
	/// </summary>
	public string unlockLengthString;
	public string unlockStartTimeString;
	public string lastTimeReductionString;
	
	public int packSlotIndex = -1;
	public DateTime lastTimeReduction = DateTime.MinValue;
	/// <summary>
	/// default(DateTime) equals DateTime.MinValue, so a new reward reads as not started in
	/// TimerStarted.
	/// </summary>
	public DateTime unlockStartTime = default(DateTime);

	public float UnlockCostPerMinute
	{
		get
		{
			return (earlyUnlockCost / (float)unlockLength.TotalMinutes);
		}
	}

	public bool TimerStarted
	{
		get
		{
			return unlockStartTime != DateTime.MinValue;
		}
	}

	/// <summary>
	/// Before the timer starts, the cost is the flat earlyUnlockCost. After it starts, the cost is
	/// prorated and rounded up. For example, 60 over a 120-minute unlock is 0.5 per minute, so 45
	/// minutes left gives ceil(22.5) = 23.
	/// </summary>
	public int CostToUnlock
	{
		get
		{
			if(TimerStarted)
				return Mathf.CeilToInt(UnlockCostPerMinute * (float)RemainingTime.TotalMinutes);
			else
				return earlyUnlockCost;
		}
	}

	public DateTime TimerEndTime
	{
		get
		{
			return unlockStartTime.Add(unlockLength);
		}
	}

	/// <summary>
	/// A started timer can return a negative span after TimerEndTime, which TimerComplete treats as
	/// done.
	/// </summary>
	public TimeSpan RemainingTime
	{
		get 
		{
			if(TimerStarted)
				return TimerEndTime - TimeUtil.Now();
			else 
				return unlockLength;
		}
	}

	public bool TimerComplete
	{
		get
		{
			if(!TimerStarted)
				return false;

			return RemainingTime.TotalMilliseconds <= 0;
		}
	}

	/// <summary>
	/// The pack's display name is looked up from config, with "card pack" used when no config
	/// matches. The notification is scheduled for TimerEndTime, so callers must set unlockStartTime
	/// first.
	/// </summary>
	void AddLocalNotification ()
	{
		PackData cardData = CardPackManager.Instance.GetPackConfigByType (packType, packName);
		string packDisplayName = (cardData == null) ? "card pack" : cardData.PackName;
		
		NotificationsManager.CreateEventNotification (TimerEndTime,
		                                              string.Format("Your {0} is ready to open!", packDisplayName));
	}

	public void StartUnlock()
	{
		unlockStartTime = TimeUtil.Now();
		unlockStartTimeString = unlockStartTime.ToString();
		AddLocalNotification ();
	}

	public void ReduceUnlockTime(int minutes)
	{
		ReduceUnlockTime((double)minutes);
	}
	
	public void ReduceUnlockTime(float minutes)
	{
		ReduceUnlockTime((double)minutes);
	}
	
	/// <summary>
	/// The old notification has to be cleared before unlockStartTime changes, because it is found
	/// by its fire date, TimerEndTime. Once the timer is running, the start moves earlier, so a
	/// 60-minute pack started now with 15 minutes taken off ends in 45. Before that, unlockLength
	/// shrinks instead.
	/// </summary>
	public void ReduceUnlockTime(double minutes)
	{
		if(TimerStarted)
		{
			NotificationsManager.ClearEventNotificationByFireDate (TimerEndTime);
			unlockStartTime = unlockStartTime.Subtract(TimeSpan.FromMinutes(minutes));
			unlockStartTimeString = unlockStartTime.ToString();
			AddLocalNotification ();
		}
		else
		{
			unlockLength = unlockLength.Subtract(TimeSpan.FromMinutes(minutes));
			unlockLengthString = unlockLength.ToString();
		}
		
		timeReductionCount++;
		lastTimeReduction = TimeUtil.Now ();
		lastTimeReductionString = lastTimeReduction.ToString ();
	}

	/// <summary>
	/// The three parses run in order, and one failure only logs. Any fields parsed before the
	/// failing one keep their new values, and the rest keep their old ones.
	/// </summary>
	public void UpdateTimeStampsFromDataStrings()
	{
		try
		{
			unlockLength = TimeSpan.Parse(unlockLengthString);
			unlockStartTime = DateTime.Parse(unlockStartTimeString);
			lastTimeReduction = DateTime.Parse(lastTimeReductionString);
		}
		catch
		{
			Debug.Log("There was an error parsing the data");
		}
	}

	/// <summary>
	/// A null reward gives an element with no attributes. The unlock length is stored in seconds
	/// and the dates in invariant culture. packSlotIndex is not written and is supplied as the
	/// index when the element is read back.
	/// </summary>
	public static XElement SerializeToXML(PackReward reward, string elementName = "PackReward")
	{
		XElement elem = new XElement (elementName);
		if (reward != null) {
			elem.SetAttributeValue ("packType", reward.packType.ToString ());
			elem.SetAttributeValue ("packName", reward.packName);
			elem.SetAttributeValue ("unlockLength", reward.unlockLength.TotalSeconds);
			elem.SetAttributeValue ("earlyUnlockCost", reward.earlyUnlockCost);
			elem.SetAttributeValue ("unlockStartTime", reward.unlockStartTime.ToString (System.Globalization.CultureInfo.InvariantCulture));
			elem.SetAttributeValue ("timeReductionCount", reward.timeReductionCount.ToString ());
			elem.SetAttributeValue ("lastTimeReduction", reward.lastTimeReduction.ToString (System.Globalization.CultureInfo.InvariantCulture));
		}
		return elem;
	}

	/// <summary>
	/// With no packType the result is null. A missing or malformed unlockLength, earlyUnlockCost or
	/// unlockStartTime throws instead. packName, timeReductionCount and lastTimeReduction fall back
	/// to empty, 0 and MinValue.
	/// </summary>
	public static PackReward DeserializeFromXmlAtIndex(XElement xmlElement, int index)
	{
		if (xmlElement.Attribute ("packType") == null) {
			return null;
		}

		PackReward reward = new PackReward ();
		reward.packType = (PackData.PackType)System.Enum.Parse (typeof(PackData.PackType), xmlElement.Attribute ("packType").Value.ToString ());
		reward.packName = (xmlElement.Attribute ("packName") == null)? string.Empty : xmlElement.Attribute ("packName").Value;
		reward.unlockLength = System.TimeSpan.FromSeconds ((double)xmlElement.Attribute ("unlockLength"));
		reward.earlyUnlockCost = int.Parse (xmlElement.Attribute ("earlyUnlockCost").Value);
		reward.unlockStartTime = System.DateTime.Parse (xmlElement.Attribute ("unlockStartTime").Value, System.Globalization.CultureInfo.InvariantCulture);
		reward.timeReductionCount = (xmlElement.Attribute ("timeReductionCount") == null)? 0 : int.Parse (xmlElement.Attribute ("timeReductionCount").Value);
		reward.lastTimeReduction = (xmlElement.Attribute ("lastTimeReduction") == null)? System.DateTime.MinValue : System.DateTime.Parse (xmlElement.Attribute ("lastTimeReduction").Value, System.Globalization.CultureInfo.InvariantCulture);
		reward.packSlotIndex = index;
		// The mirror strings are rebuilt from the parsed values, so
		// UpdateTimeStampsFromDataStrings gets the same values back.
		reward.unlockLengthString = reward.unlockLength.ToString ();
		reward.unlockStartTimeString = reward.unlockStartTime.ToString ();
		reward.lastTimeReductionString = reward.lastTimeReduction.ToString ();

		return reward;
	}
	
	/// <summary>
	/// configData.unlockTime is read as seconds. The start time and last reduction stay at
	/// MinValue, so the new reward begins with its timer not started.
	/// </summary>
	public static PackReward CreatePackReward(PackData configData, int index)
	{
        PackReward reward = new PackReward ();
		reward.packType = configData.level;
		reward.packName = configData.name;
		reward.unlockLength = System.TimeSpan.FromSeconds (configData.unlockTime);
		reward.earlyUnlockCost = configData.earlyUnlockCost;
		reward.packSlotIndex = index;
		reward.unlockLengthString = reward.unlockLength.ToString ();
		reward.unlockStartTimeString = reward.unlockStartTime.ToString ();
		reward.lastTimeReductionString = reward.lastTimeReduction.ToString ();
		return reward;
	}

    public override string ToString ()
	{
		return string.Format("[PackReward] type: {0}, unlockLength: {1}, earlyUnlockCost: {2}, packSlotIndex:{3}, startTime: {4}",
			packType.ToString(), unlockLength.ToString(), earlyUnlockCost, packSlotIndex, unlockStartTime);
	}
}
