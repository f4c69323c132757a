// Stand-in for the maker's CA.Core library: Txt, written from its callers; hands on to Axis.Core's Txt.
using System;

namespace CA.Core.Text
{
    public static class Txt
    {
        /// <summary>Formats an interpolated string with the invariant culture.</summary>
        public static string I(FormattableString text) => Axis.Core.Text.Txt.I(text);
    }
}
