// Stand-in for the maker's CA.Core library: Txt, written from its callers.
using System;
using System.Globalization;

namespace CA.Core.Text
{
    public static class Txt
    {
        /// <summary>Formats an interpolated string with the invariant culture.</summary>
        public static string I(FormattableString text)
        {
            return text.ToString(CultureInfo.InvariantCulture);
        }
    }
}
