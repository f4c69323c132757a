// Stand-in for the maker's CA.Core library: CommandLineOptions, written from its callers: options are -name, --name or /name; a name set with a trailing "=" takes a value (-name=value).
using System;
using System.Collections.Generic;

namespace CA.Core
{
    public class CommandLineOptions
    {
        private readonly string[] args;
        private readonly Dictionary<string, bool> takesValue = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> defined = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public CommandLineOptions(string[] args)
        {
            this.args = args;
        }

        public void SetOpts(IEnumerable<string> options)
        {
            foreach (var option in options)
            {
                var hasValue = option.EndsWith("=", StringComparison.Ordinal);
                takesValue[hasValue ? option.Substring(0, option.Length - 1) : option] = hasValue;
            }
        }

        /// <summary>Throws CommandLineOptionException on an unknown option, a missing value or a value given to a flag.</summary>
        public void Parse()
        {
            defined.Clear();
            for (var i = 0; i < args.Length; i++)
            {
                var arg = args[i];
                var name = arg.TrimStart('-', '/');
                if (name.Length == 0 || name.Length == arg.Length)
                {
                    throw new CommandLineOptionException($"Unexpected argument '{arg}'.");
                }

                string value = null;
                var equals = name.IndexOf('=');
                if (equals >= 0)
                {
                    value = name.Substring(equals + 1);
                    name = name.Substring(0, equals);
                }

                if (!takesValue.TryGetValue(name, out var needsValue))
                {
                    throw new CommandLineOptionException($"Unknown option '{name}'.");
                }

                if (needsValue && value == null)
                {
                    throw new CommandLineOptionException($"Option '{name}' needs a value.");
                }
                else if (!needsValue && value != null)
                {
                    throw new CommandLineOptionException($"Option '{name}' takes no value.");
                }

                defined[name] = value;
            }
        }

        public bool IsDefined(string name) => defined.ContainsKey(name);

        public string GetOptionArg(string name) => defined.TryGetValue(name, out var value) ? value : null;
    }
}
