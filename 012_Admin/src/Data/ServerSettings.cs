/*
 * Holds general server settings as plain settable properties with no logic. ProxyPort and
 * BackupCount are nullable and may hold no value, unlike the other numbers.
 */
using Axis.Net;

namespace Admin.Data
{
    public class ServerSettings
    {
        public string ServerFriendlyName { get; set; }

        public int ServerPort { get; set; }

        public ProxyType ProxyType { get; set; }

        public string Proxy { get; set; }

        public int? ProxyPort { get; set; }

        public string ProxyUsername { get; set; }

        public string ProxyPassword { get; set; }

        public bool ProxyBypass { get; set; }

        public string ProxyExceptions { get; set; }

        public string BackupDir { get; set; }

        public int? BackupCount { get; set; }

        public bool Telemetry { get; set; }
    }
}
