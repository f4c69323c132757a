// Stand-in for the maker's CA.Core library: DateTime.ToDetailedString, written from its callers.
using System;
using System.Globalization;

namespace CA.Core.Extensions.System
{
    public static class DateTimeExtensions
    {
        /// <summary>The time to the 100 ns tick, with its kind, for logs.</summary>
        public static string ToDetailedString(this DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture) + " (" + time.Kind + ")";
        }
    }
}
