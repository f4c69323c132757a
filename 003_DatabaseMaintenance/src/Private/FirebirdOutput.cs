/*
 * Collects the text messages raised by a Firebird service operation. HandleOutput matches the
 * ServiceOutputEventArgs handler signature, so it is attached to the service's output event. It
 * skips blank messages, logs gbak error lines as warnings and the rest as info, and keeps every
 * message in Results in order of arrival. GbakErrors filters Results again each time it is
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.Logging;
using FirebirdSql.Data.Services;

namespace DatabaseMaintenance.Private
{
    public class FirebirdOutput
    {
        public FirebirdOutput()
        {
            Results = new List<string>();
        }

        public IEnumerable<string> GbakErrors => Results.Where(IsGbakError);
        public IList<string> Results { get; }

        public void HandleOutput(object sender, ServiceOutputEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.Message))
            {
                return;
            }

            if (IsGbakError(e.Message))
            {
                Log.Warn(e.Message);
            }
            else
            {
                Log.Info(e.Message);
            }

            Results.Add(e.Message);
        }

        private static bool IsGbakError(string result)
        {
            // A match only at index 0 means the message must start with the prefix, compared
            // case-insensitively.
            return result.IndexOf("gbak: ERROR:", StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
