// Stand-in for the maker's CA.Core library: RecoveryActions, written from its callers: sets a service's failure actions with sc.exe.
using System.Diagnostics;
using System.Globalization;

namespace CA.Core.ServerProcess
{
    public static class RecoveryActions
    {
        public const string Restart = "restart";
        public const string None = "";

        private const int DelayMilliseconds = 60000;
        private const int ResetSeconds = 86400;

        /// <summary>The actions after the first, the second and every later failure of the named service.</summary>
        public static void Set(string first, string second, string subsequent, string serviceName)
        {
            var arguments = string.Format(CultureInfo.InvariantCulture,
                "failure \"{0}\" reset= {1} actions= {2}/{5}/{3}/{5}/{4}/{5}",
                serviceName, ResetSeconds, first, second, subsequent, DelayMilliseconds);
            using (var process = Process.Start(new ProcessStartInfo("sc.exe", arguments) { UseShellExecute = false, CreateNoWindow = true }))
            {
                process.WaitForExit();
            }
        }
    }
}
