/*
 * Helpers on the local clock; TimeRemaining clamps at zero, so an end already past gives
 * TimeSpan.Zero.
 */
using System;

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
