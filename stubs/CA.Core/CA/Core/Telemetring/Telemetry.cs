// Stand-in for the maker's CA.Core library: Telemetry, written from its callers. No telemetry service is reached: the event goes to the log.
using System;
using Axis.Core.Logging;

namespace CA.Core.Telemetring
{
    public static class Telemetry
    {
        public static void FatalException(TelemetryCategory category, Exception exception)
        {
            Log.Info("Telemetry {0}: fatal exception {1}: {2}", category, exception.GetType().FullName, exception.Message);
        }
    }
}
