// Stand-in for the maker's CA.Core library: CommandLineOptionException, written from its callers.
using System;

namespace CA.Core
{
    public class CommandLineOptionException : Exception
    {
        public CommandLineOptionException(string message) : base(message)
        {
        }
    }
}
