using System.Collections.Generic;
using System.Globalization;
using AdmConfig;
using Axis.Net;

namespace Admin.Data
{
    /// <summary>
    /// The console helper (015) beside this program, and its command line for saving settings.
    /// </summary>
    public class ConsoleConfiguration
    {
        public string ConsoleName => AssemblyNames.AdmAdminConsole + ".exe";

        /// <summary>
        /// One option per setting, in the console's own option names, e.g. --port=55762 --name="Server".
        /// Web service settings are not passed: the console has no options for them.
        /// </summary>
        public string BuildConsoleParameters(ServerSettings serverSettings, WebServiceSettings webServiceSettings)
        {
            var args = new List<string>
            {
                Option("telemetry", serverSettings.Telemetry ? "true" : "false"),
                Option("port", serverSettings.ServerPort.ToString(CultureInfo.InvariantCulture)),
                Option("name", Quote(serverSettings.ServerFriendlyName)),
                serverSettings.ProxyType == ProxyType.DisableProxy ? "--disableproxy"
                    : serverSettings.ProxyType == ProxyType.ManualProxy ? "--manualproxy"
                    : "--internetoptionproxy",
                Option("proxyaddress", Quote(serverSettings.Proxy)),
                Option("proxyusername", Quote(serverSettings.ProxyUsername)),
                Option("proxypassword", Quote(serverSettings.ProxyPassword)),
                Option("bypassproxy", serverSettings.ProxyBypass ? "true" : "false"),
                Option("bypassproxyaddresses", Quote(serverSettings.ProxyExceptions)),
                Option("backupdir", Quote(serverSettings.BackupDir))
            };

            if (serverSettings.ProxyPort.HasValue)
            {
                args.Add(Option("proxyport", serverSettings.ProxyPort.Value.ToString(CultureInfo.InvariantCulture)));
            }

            if (serverSettings.BackupCount.HasValue)
            {
                args.Add(Option("backupcount", serverSettings.BackupCount.Value.ToString(CultureInfo.InvariantCulture)));
            }

            return string.Join(" ", args);
        }

        private static string Option(string name, string value) => "--" + name + "=" + value;

        private static string Quote(string value) => "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
    }
}
