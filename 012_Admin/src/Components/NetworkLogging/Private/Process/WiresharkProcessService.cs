using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Admin.Components.NetworkLogging.Private.Process
{
    /// <summary>
    /// Captures with Wireshark's dumpcap, found beside the installed Wireshark.
    /// </summary>
    internal class WiresharkProcessService : IWiresharkProcessService
    {
        /// <summary>
        /// The default value of this key holds the full path of Wireshark.exe. dumpcap is looked
        /// for in the same folder.
        /// </summary>
        private const string WiresharkAppPathKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Wireshark.exe";

        /// <summary>
        /// Checks for dumpcap, not for Wireshark itself.
        /// </summary>
        public bool IsWireSharkInstalled() => GetDumpcapPath() != null;

        /// <summary>
        /// Writes the capture of the default interface to the given file.
        /// </summary>
        public string GetWiresharkStartArguments(string logFilePath) => "-w \"" + logFilePath + "\"";

        public bool TryCreateWiresharkProcess(string captureArguments, out IProcessWrapper process)
        {
            var dumpcapPath = GetDumpcapPath();
            // process stays null on this path, as the out contract of the interface requires.
            if (dumpcapPath == null)
            {
                process = null;
                return false;
            }

            // The process is only created here and not started. UseShellExecute false runs dumpcap
            // directly, without a console window.
            process = new ProcessWrapper(new System.Diagnostics.Process
            {
                StartInfo = new ProcessStartInfo(dumpcapPath, captureArguments)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            });
            return true;
        }

        private static string GetDumpcapPath()
        {
            // The registered install is tried first and Program Files second. A candidate counts
            // only if the file exists on disk.
            var candidates = new[]
            {
                Registry.GetValue(WiresharkAppPathKey, null, null) is string wireshark ? Path.Combine(Path.GetDirectoryName(wireshark), "dumpcap.exe") : null,
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Wireshark", "dumpcap.exe")
            };

            // Null when neither candidate exists; both callers treat null as "not installed".
            return candidates.FirstOrDefault(p => p != null && File.Exists(p));
        }
    }
}
