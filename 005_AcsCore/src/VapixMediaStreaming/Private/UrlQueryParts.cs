/*
 * Collects name=value pairs in insertion order and joins them with '&' into a query string,
 * formatting numbers with the invariant culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace AcsCore.VapixMediaStreaming.Private
{
    internal class UrlQueryParts
    {
        private readonly List<string> parts = new List<string>();

        public void Add(string parameter, string value)
        {
            parts.Add(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}={1}",
                    parameter,
                    value));
        }

        public void Add(string parameter, int value)
        {
            Add(parameter, value.ToString(CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            // Aggregate has no seed here, so calling this with no parts added throws
            // InvalidOperationException.
            return this.parts.Aggregate((workingSentence, next) => workingSentence + "&" + next);
        }
    }
}
