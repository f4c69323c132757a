// Stand-in for the maker's Axis.Core library: Asserter, written from its callers.
using System;
using System.Globalization;

namespace Axis.Core.Contracts
{
    public static class Asserter
    {
        public static void Requires(bool condition, string message)
        {
            if (!condition)
            {
                throw FailException(message);
            }
        }

        public static void Fail(string format, params object[] args)
        {
            throw FailException(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static Exception FailException(string message)
        {
            return new InvalidOperationException(message);
        }
    }
}
