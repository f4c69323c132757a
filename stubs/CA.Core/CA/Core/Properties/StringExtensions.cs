// Stand-in for the maker's CA.Core library: the FormatUI extension for resource formats, written from its callers.
using System.Globalization;

namespace CA.Core.Properties
{
    public static class StringExtensions
    {
        /// <summary>Formats a text shown to the user with the current UI culture.</summary>
        public static string FormatUI(this string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentUICulture, format, args);
        }
    }
}
