/*
 * Writes server settings through the shared ConsoleRegistry.Server accessor, with one static
 * method per setting and no parsing or validation of its own. Callers such as ServiceSettings pass
 * in values that are already typed. Every method dereferences ConsoleRegistry.Server, so
 * ConsoleRegistry.Initialize must run before any call. Until then the property is null and the
 * call throws NullReferenceException.
 */
using Axis.Net;
using AcmAdminConsole.RegistryAccess;

namespace AcmAdminConsole
{
    public static class Operations
    {
        public static void SetTelemetry(bool telemetryEnabled)
        {
            ConsoleRegistry.Server.SetTelemetry(telemetryEnabled);
        }

        /// <summary>
        /// The value goes to SetPortNumberBase unchanged, and nothing here checks its range, so a
        /// negative or too-large int reaches the accessor as given.
        /// </summary>
        public static void SetServerPortNumber(int port)
        {
            ConsoleRegistry.Server.SetPortNumberBase(port);
        }

        public static void SetServerFriendlyName(string serverFriendlyName)
        {
            ConsoleRegistry.Server.SetServerFriendlyName(serverFriendlyName);
        }

        /// <summary>
        /// The enum is stored as its underlying int, so renumbering ProxyType members would change
        /// the meaning of values already stored.
        /// </summary>
        public static void SetProxyType(ProxyType proxyType)
        {
            ConsoleRegistry.Server.SetProxyType((int)proxyType);
        }

        public static void SetProxyHost(string proxyHost)
        {
            ConsoleRegistry.Server.SetProxyHost(proxyHost);
        }

        public static void SetProxyPort(int proxyPort)
        {
            ConsoleRegistry.Server.SetProxyPort(proxyPort);
        }

        public static void SetProxyUsername(string proxyUsername)
        {
            ConsoleRegistry.Server.SetProxyUsername(proxyUsername);
        }

        /// <summary>
        /// The password is passed through exactly as given, with no transformation at this level.
        /// </summary>
        public static void SetProxyPassword(string proxyPassword)
        {
            ConsoleRegistry.Server.SetProxyPassword(proxyPassword);
        }

        public static void SetProxyExceptions(string proxyExceptions)
        {
            ConsoleRegistry.Server.SetProxyExceptions(proxyExceptions);
        }

        public static void SetProxyBypassLocals(bool proxyBypassLocals)
        {
            ConsoleRegistry.Server.SetProxyBypassLocals(proxyBypassLocals);
        }

        public static void SetBackupCount(int backupCount)
        {
            ConsoleRegistry.Server.SetBackupCount(backupCount);
        }

        public static void SetBackupDirectory(string backupDirectory)
        {
            ConsoleRegistry.Server.SetBackupDirectory(backupDirectory);
        }

        public static void SetUseWebServices(bool useWebServices)
        {
            ConsoleRegistry.Server.SetUseWebServices(useWebServices);
        }

        public static void SetUseSsl(bool useSsl)
        {
            ConsoleRegistry.Server.SetUseSsl(useSsl);
        }

        public static void SetUseMetadataExchange(bool useMetadataExchange)
        {
            ConsoleRegistry.Server.SetUseMetadataExchange(useMetadataExchange);
        }

        public static void SetWebServicePort(int webServicePort)
        {
            ConsoleRegistry.Server.SetWebServicePort(webServicePort);
        }
    }
}
