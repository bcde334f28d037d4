using ObjectPersistence;
using System;
using System.Globalization;
using System.Xml.Linq;

/// <summary>
/// Represents a single daily objective: a goal the player has to reach by repeating an action,
/// which becomes available at a given unlock time and rewards a pack of a given type.
/// </summary>
public class DailyObjective
{
    /// <summary>
    /// How many actions towards this daily objective the player has completed.
    /// e.g. if you have a daily objective where the player needs to attack 3 times, then
    /// the counter increases each attack to 1, 2, 3, etc. Thereby reaching the objective when counter >= goal.
    /// </summary>
    public int counter;
    /// <summary>
    /// The amount to which the counter has to reach in order for the daily objective to be completed.
    /// Following the previous example, this value would be 3. 
    /// </summary>
    public int goal;
    /// <summary>
    /// The time at which this objective becomes unlocked.
    /// </summary>
    public DateTime unlockTime;
    /// <summary>
    /// Stores whether or not the player has already collected the reward for this daily objective.
    /// </summary>
    public bool collected;
    /// <summary>
    /// The type of the pack that will be rewarded upon completing this objective.
    /// </summary>
    public PackData.PackType packType;

    public DailyObjective()
    {

    }

    public DailyObjective(int goal)
    {
        this.goal = goal;
    }

    public DailyObjective(int goal, DateTime unlockTime)
    {
        this.goal = goal;
        this.unlockTime = unlockTime;
    }

    /// <summary>
    /// Takes goal and pack type from the config; counter and collected start at 0 and false.
    /// </summary>
    public DailyObjective(TunableDailyObjective objectiveConfig, DateTime unlockTime)
    {
        this.goal = objectiveConfig.goal;
        this.unlockTime = unlockTime;
        this.packType = objectiveConfig.packType;
    }

    /// <summary>
    /// Quick accessor to check whether the goal has been reached, shorthand to counter >= goal.
    /// </summary>
    /// <returns><c>true</c>, if goal was reached, <c>false</c> otherwise.</returns>
    public bool GoalReached
    {
        get { return counter >= goal; }
    }

    /// <summary>
    /// Sanity-check accessor, to check whether the objective is unlocked or not, based on the
    /// unlock-time.
    /// </summary>
    /// <value><c>true</c> if unlocked; otherwise, <c>false</c>.</value>
    public bool Unlocked
    {
        // Unlocked from the unlock time itself onward; an objective built without one has
        // DateTime.MinValue and is always unlocked.
        get { return DateTime.Compare(unlockTime, TimeUtil.Now()) <= 0; }
    }

    /// <summary>
    /// Accessor to retrieve how much has this objective been completed.
    /// </summary>
    /// <value>The progress.</value>
    public float Progress
    {
        // Float division, so a goal of 0 gives NaN (0/0) or infinity instead of throwing; a
        // counter past the goal gives more than 1, e.g. 5 of 4 is 1.25.
        get { return ((float)counter) / ((float)goal); }
    }

    /// <summary>
    /// Accessor for remaining time needed until the objective is unlocked.
    /// </summary>
    /// <value>The time to unlock.</value>
    public TimeSpan TimeToUnlock
    {
        // Negative once the unlock time has passed.
        get { return unlockTime.Subtract(TimeUtil.Now()); }
    }

    /// <summary>
    /// Accessor for how many more actions need to be taken to achieve this objective.
    /// i.e. GoalReached == true when the Remaining == 0.
    /// </summary>
    /// <value>The remaining.</value>
    public int Remaining
    {
        // Goes negative once counter passes goal, e.g. counter 5 with goal 3 gives -2.
        get { return goal - counter; }
    }

    // ------------------------------------------------------------------------
    // Serialization
    // ------------------------------------------------------------------------
    public static XElement SerializeToXML(DailyObjective objective, string elementName = "DailyObjective")
    {
        XElement elem = new XElement(elementName);

        // A null objective becomes an empty element, which DeserializeFromXml reads back as a
        // default objective.
        if (objective != null)
        {
            elem.SetAttributeValue("counter", objective.counter.ToString());
            elem.SetAttributeValue("goal", objective.goal.ToString());
            // The round-trip "o" format keeps the DateTimeKind, so the exact parse below restores
            // the same value.
            elem.SetAttributeValue("unlockTime", objective.unlockTime.ToString("o", CultureInfo.InvariantCulture));
            elem.SetAttributeValue("collected", objective.collected ? "1" : "0");
            elem.SetAttributeValue("packType", objective.packType.ToString());
        }

        return elem;
    }

    public static DailyObjective DeserializeFromXml(XElement xmlElement)
    {
        DailyObjective obj = new DailyObjective();

        // Without a counter attribute the defaults are returned; once it exists, goal, unlockTime
        // and packType must be present and valid or this throws.
        if (xmlElement != null && xmlElement.Attribute("counter") != null)
        {
            obj.counter = int.Parse(xmlElement.Attribute("counter").Value);
            obj.goal = int.Parse(xmlElement.Attribute("goal").Value);
            string unlockTimeValue = xmlElement.Attribute("unlockTime").Value;
            DateTime unlockTime;
            // Values not in round-trip form fall back to a parse that depends on the current
            // culture.
            if (!DateTime.TryParseExact(unlockTimeValue, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out unlockTime))
                unlockTime = DateTime.Parse(unlockTimeValue);
            obj.unlockTime = unlockTime;
            // collected is optional and reads as false when absent; only "1" counts as collected.
            obj.collected = xmlElement.Attribute("collected") == null ? false : xmlElement.Attribute("collected").Value == "1";
            obj.packType = (PackData.PackType)Enum.Parse(typeof(PackData.PackType), xmlElement.Attribute("packType").Value.ToString());
        }

        return obj;
    }

    public override string ToString()
    {
        return string.Format("[DailyObjective: GoalReached={0}, Unlocked={1}, Progress={2}, TimeToUnlock={3}]",
            GoalReached, Unlocked, Progress, TimeToUnlock);
    }
}
