// Stand-in for the maker's CA.Core library: Format, written from its callers.
using System.Globalization;

namespace CA.Core.Text
{
    public static class Format
    {
        /// <summary>Formats a text shown to the user with the current culture.</summary>
        public static string Text(string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }
}
