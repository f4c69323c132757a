/*
 * Reads and writes the server's admin and port settings as named values under one key of the local
 * machine registry hive. Every getter and setter opens the key anew and closes it again, so
 * nothing is cached and each call sees the current stored value. Integers are written as registry
 * integers, strings as strings, and booleans as 1 or 0; a getter returns null when the key or
 * value is missing or the value has another type.
 */
using CA.Core.ApplicationSettings;
using Microsoft.Win32;

namespace AcmConfig.RegistryAccess
{
    /// <summary>
    /// The server's admin settings under HKLM\SOFTWARE\Axis Communications\AXIS Device Manager Server
    /// (the key 003 reads BackupDir from). An unset value reads as null.
    /// </summary>
    public class ServerRegistryAccessor : IServerAdminSettings, IIncomingPortsSettings
    {
        private const string KeyPath = @"SOFTWARE\Axis Communications\AXIS Device Manager Server";

        public ServerRegistryAccessor(bool writable)
        {
        }

        public bool? GetTelemetry() => GetBool("Telemetry");
        public int? GetBackupCount() => GetInt("BackupCount");
        public string GetBackupDirectory() => GetString("BackupDir");
        public bool? GetProxyBypassLocals() => GetBool("ProxyBypassLocals");
        public string GetProxyExceptions() => GetString("ProxyExceptions");
        public string GetProxyHost() => GetString("ProxyHost");
        public int? GetProxyPort() => GetInt("ProxyPort");
        public string GetProxyUsername() => GetString("ProxyUsername");
        public string GetProxyPassword() => GetString("ProxyPassword");
        public int? GetProxyType() => GetInt("ProxyType");
        public string GetServerFriendlyName() => GetString("ServerFriendlyName");
        public int? GetPortNumberBase() => GetInt("PortNumberBase");
        public bool? GetUseMetadataExchange() => GetBool("UseMetadataExchange");
        public bool? GetUseSsl() => GetBool("UseSsl");
        public bool? GetUseWebServices() => GetBool("UseWebServices");
        public int? GetWebServicePort() => GetInt("WebServicePort");
        public int? GetNumberOfParallelUpgradeJobs() => GetInt("NumberOfParallelUpgradeJobs");

        /// <summary>The server's main HTTP port (012 reads it): the stored port number base, else the default.</summary>
        public int MainHttpPort => GetPortNumberBase() ?? SettingsService.Get<IServerDefaultValues>().DefaultRemotingBasePort;

        /// <summary>
        /// Booleans are written as the integers 1 or 0, so the matching getters read them back
        /// through GetInt.
        /// </summary>
        public void SetTelemetry(bool value) => Set("Telemetry", value ? 1 : 0);
        public void SetBackupCount(int value) => Set("BackupCount", value);
        public void SetBackupDirectory(string value) => Set("BackupDir", value);
        public void SetProxyBypassLocals(bool value) => Set("ProxyBypassLocals", value ? 1 : 0);
        public void SetProxyExceptions(string value) => Set("ProxyExceptions", value);
        public void SetProxyHost(string value) => Set("ProxyHost", value);
        public void SetProxyPort(int value) => Set("ProxyPort", value);
        public void SetProxyUsername(string value) => Set("ProxyUsername", value);
        public void SetProxyPassword(string value) => Set("ProxyPassword", value);
        public void SetProxyType(int value) => Set("ProxyType", value);
        public void SetServerFriendlyName(string value) => Set("ServerFriendlyName", value);
        public void SetPortNumberBase(int value) => Set("PortNumberBase", value);
        public void SetUseMetadataExchange(bool value) => Set("UseMetadataExchange", value ? 1 : 0);
        public void SetUseSsl(bool value) => Set("UseSsl", value ? 1 : 0);
        public void SetUseWebServices(bool value) => Set("UseWebServices", value ? 1 : 0);
        public void SetWebServicePort(int value) => Set("WebServicePort", value);

        /// <summary>
        /// Opens the key read-only; a missing key gives null instead of an exception, and the key
        /// is disposed before the value is returned.
        /// </summary>
        private static object Get(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(KeyPath))
            {
                return key?.GetValue(name);
            }
        }

        /// <summary>
        /// A value stored with another type, such as an integer, reads as null and is not
        /// converted.
        /// </summary>
        private static string GetString(string name) => Get(name) as string;

        /// <summary>
        /// Only a value stored as a 32-bit DWORD unboxes to int; a string or a 64-bit QWORD value
        /// gives null.
        /// </summary>
        private static int? GetInt(string name) => Get(name) as int?;

        /// <summary>
        /// Any nonzero integer reads as true: 1 and 5 give true, 0 gives false, and a missing or
        /// non-integer value gives null.
        /// </summary>
        private static bool? GetBool(string name) => GetInt(name) is int value ? value != 0 : (bool?)null;

        /// <summary>
        /// CreateSubKey creates the key if it is absent and opens it writable, so the first setter
        /// call on a machine without the key also creates it; registry exceptions pass through
        /// unwrapped.
        /// </summary>
        private void Set(string name, object value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                key.SetValue(name, value);
            }
        }
    }
}
