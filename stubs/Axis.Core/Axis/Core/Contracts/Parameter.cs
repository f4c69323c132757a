// Stand-in for the maker's Axis.Core library: Parameter, written from its callers.
using System;

namespace Axis.Core.Contracts
{
    public static class Parameter
    {
        public static void RequiresNotNull(object value, string parameterName = null)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        public static void Requires(bool condition, string message = null)
        {
            if (!condition)
            {
                throw new ArgumentException(message ?? "Parameter requirement not met.");
            }
        }

        public static void RequiresNotNullOrWhiteSpace(string value, string parameterName = null)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Value cannot be null or white space.", parameterName);
            }
        }
    }
}
