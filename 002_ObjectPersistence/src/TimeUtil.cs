using System;

/// <summary>
/// The game's clock: one place to read the time from, and the spans its timers show.
/// </summary>
public static class TimeUtil
{
    public static DateTime Now()
    {
        return DateTime.Now;
    }

    public static TimeSpan TimeRemaining(DateTime end)
    {
        TimeSpan remaining = end - Now();
        return remaining < TimeSpan.Zero ? TimeSpan.Zero : remaining;
    }

    public static TimeSpan TotalTime(DateTime start, DateTime end)
    {
        return end - start;
    }
}
