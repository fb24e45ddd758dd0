using System;

namespace Swift
{
    /// <summary>
    /// Day helpers where a day runs from 0 o'clock to the next 0 o'clock of the time as given (its
    /// Kind is not converted).
    /// </summary>
    public static class TimeUtils
    {
        public static bool IsSameDay_0Clock(DateTime a, DateTime b)
        {
            return a.Date == b.Date;
        }

        public static bool IsDifferentDay_0Oclock(this DateTime a, DateTime b)
        {
            return !IsSameDay_0Clock(a, b);
        }

        /// <summary>
        /// Time until the next 0 o'clock.
        /// </summary>
        public static TimeSpan TodayLeftTime(this DateTime t)
        {
            return t.Date.AddDays(1) - t;
        }
    }
}
