/*
 * Turns command-line option text into typed values and writes them through Operations. Each setter
 * returns false only when a value fails to parse, and nothing is written in that case. Booleans
 * use bool.TryParse and numbers use int.TryParse, with no range check, so port 99999 or count -1
 * pass. String settings pass through unchanged and report success. The two port setters treat a
 * null or empty value as leaving the stored port unchanged.
 */
using Axis.Core;
using Axis.Net;

namespace AcmAdminConsole
{
    static class ServiceSettings
    {
        internal static bool SetTelemetry(string value)
        {
            bool useTelemetry;
            // bool.TryParse accepts only 'true' or 'false', ignoring case and surrounding white
            // space, so '1' or 'yes' returns false.
            if (bool.TryParse(value, out useTelemetry) == false)
            {
                return false;
            }

            Operations.SetTelemetry(useTelemetry);
            return true;
        }

        internal static bool SetPort(string value)
        {
            int port;
            // int.TryParse allows surrounding white space and a sign, so ' 8080 ' parses while
            // '8080a' or '4294967296' fails, the last because it overflows an int.
            if (int.TryParse(value, out port) == false)
                return false;

            Operations.SetServerPortNumber(port);
            return true;
        }

        internal static bool SetName(string value)
        {
            Operations.SetServerFriendlyName(value);
            return true;
        }

        internal static bool SetProxyAddress(string address)
        {
            Operations.SetProxyHost(address);
            return true;
        }

        internal static bool SetProxyPort(string value)
        {
            // A null or empty value skips the write but still returns true, so proxyport with no
            // value keeps the stored port.
            if (!string.IsNullOrEmpty(value))
            {
                int port;
                if (int.TryParse(value, out port) == false)
                    return false;

                Operations.SetProxyPort(port);
            }
            return true;
        }

        internal static bool SetProxyUsername(string username)
        {
            Operations.SetProxyUsername(username);
            return true;
        }

        internal static bool SetProxyPassword(string password)
        {
            Operations.SetProxyPassword(password);
            return true;
        }

        internal static bool SetBypassProxy(string value)
        {
            bool bypassProxy;
            if (bool.TryParse(value, out bypassProxy) == false)
            {
                return false;
            }

            Operations.SetProxyBypassLocals(bypassProxy);
            return true;
        }

        internal static bool SetBypassList(string bypassList)
        {
            Operations.SetProxyExceptions(bypassList);
            return true;
        }

        /// <summary>
        /// The count is not range-checked here; 0 or a negative number is written as given.
        /// </summary>
        internal static bool SetBackupCount(string value)
        {
            int count;
            if (int.TryParse(value, out count) == false)
            {
                return false;
            }

            Operations.SetBackupCount(count);
            return true;
        }

        internal static bool SetBackupDir(string backupDir)
        {
            Operations.SetBackupDirectory(backupDir);
            return true;
        }

        internal static bool SetUseWebServices(string value)
        {
            bool useWebServices;
            if (bool.TryParse(value, out useWebServices) == false)
            {
                return false;
            }

            Operations.SetUseWebServices(useWebServices);
            return true;
        }

        internal static bool SetUseSsl(string value)
        {
            bool useSsl;
            if (bool.TryParse(value, out useSsl) == false)
            {
                return false;
            }

            Operations.SetUseSsl(useSsl);
            return true;
        }

        internal static bool SetUseMetadataExchange(string value)
        {
            bool useMetaDataExchange;
            if (bool.TryParse(value, out useMetaDataExchange) == false)
            {
                return false;
            }

            Operations.SetUseMetadataExchange(useMetaDataExchange);
            return true;
        }

        internal static bool SetWebServicePort(string value)
        {
            // Same rule as SetProxyPort: an empty value means no change, and non-numeric text
            // means failure.
            if (!string.IsNullOrEmpty(value))
            {
                int port;
                if (int.TryParse(value, out port) == false)
                {
                    return false;
                }

                Operations.SetWebServicePort(port);
            }
            return true;
        }
    }
}
