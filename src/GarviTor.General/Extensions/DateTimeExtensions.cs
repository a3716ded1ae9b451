using System;

namespace GarviTor.General.Extensions
{
    /// <summary>
    /// Extensions for dates and times.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Seconds since 1970-01-01 00:00 UTC. A local time is converted to UTC first.
        /// </summary>
        public static double ToUnixSeconds(this DateTime dateTime)
        {
            return (dateTime.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds;
        }
    }
}
