/*
 * Writes or deletes a per-user or per-machine entry under the Windows Run registry key so that an
 * executable starts at logon. The internal methods map the scope text USER or MACHINE to a bool;
 * any other scope logs an error and returns 1. The value name is the executable's file description
 * from its version resource and the data is the quoted path, so adding and removing must read the
 * same file to address the same value.
 */
namespace AcmSetupActions
{
    using Axis.Core.Logging;
    using Microsoft.Win32;
    using System.Diagnostics;
    using System.Globalization;

    internal static class AutoStart
    {
        private static readonly string UserScope = "USER";
        private static readonly string MachineScope = "MACHINE";

        /// <summary>
        /// Adds autostart registry key.
        /// </summary>
        /// <param name="filePath">Process start path.</param>
        /// <param name="scope">Registry scope.</param>
        /// <returns>0 if successful otherwise 1.</returns>
        internal static int Add(string filePath, string scope)
        {
            // Ordinal comparison, so lowercase "user" is rejected as an invalid scope.
            if (scope.Equals(UserScope, System.StringComparison.Ordinal))
            {
                return Add(filePath, true);
            }
            else if (scope.Equals(MachineScope, System.StringComparison.Ordinal))
            {
                return Add(filePath, false);
            }

            Log.Error("Add - Invalid scope: {0}", scope);
            return 1;
        }

        /// <summary>
        /// Removes autostart registry key.
        /// </summary>
        /// <param name="filePath">Process start path.</param>
        /// <param name="scope">Registry scope.</param>
        /// <returns>0 if successful otherwise 1.</returns>
        internal static int Remove(string filePath, string scope)
        {
            if (scope.Equals(UserScope, System.StringComparison.Ordinal))
            {
                return Remove(filePath, true);
            }
            else if (scope.Equals(MachineScope, System.StringComparison.Ordinal))
            {
                return Remove(filePath, false);
            }

            Log.Error("Remove - Invalid scope: {0}", scope);
            return 1;
        }

        /// <summary>
        /// Each CreateSubKey opens or creates one level, so the Run key is returned even where a
        /// level is missing; every access opens a new key, which the callers dispose.
        /// </summary>
        private static RegistryKey UserAutoRunKey => Registry.CurrentUser.CreateSubKey("SOFTWARE").CreateSubKey("Microsoft").CreateSubKey("Windows").CreateSubKey("CurrentVersion").CreateSubKey("Run");
        private static RegistryKey MachineAutoRunKey => Registry.LocalMachine.CreateSubKey("SOFTWARE").CreateSubKey("Microsoft").CreateSubKey("Windows").CreateSubKey("CurrentVersion").CreateSubKey("Run");

        private static int Add(string filePath, bool userScope)
        {
            using (RegistryKey rk = userScope ? UserAutoRunKey : MachineAutoRunKey)
            {
                FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(filePath);
                // Quoting keeps paths with spaces whole, e.g. C:\Program Files\App\app.exe is
                // stored as "C:\Program Files\App\app.exe".
                rk.SetValue(fileVersion.FileDescription, string.Format(CultureInfo.CurrentCulture, "\"{0}\"", filePath));
            }

            return 0;
        }

        private static int Remove(string filePath, bool userScope)
        {
            using (RegistryKey rk = userScope ? UserAutoRunKey : MachineAutoRunKey)
            {
                FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(filePath);
                // Passing false stops DeleteValue from throwing when the value is absent, so a
                // second removal also returns 0.
                rk.DeleteValue(fileVersion.FileDescription, false);
            }

            return 0;
        }
    }
}
