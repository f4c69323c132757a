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

        public static void Requires(bool condition)
        {
            if (!condition)
            {
                throw FailException("Assertion failed.");
            }
        }

        public static void Requires(bool condition, string format, params object[] args)
        {
            if (!condition)
            {
                throw FailException(string.Format(CultureInfo.InvariantCulture, format, args));
            }
        }

        public static Exception FailException()
        {
            return FailException("Assertion failed.");
        }

        public static Exception FailException(string format, params object[] args)
        {
            return FailException(string.Format(CultureInfo.InvariantCulture, format, args));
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
