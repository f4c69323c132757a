/*
 * Asks the running admin or client application to exit by signalling a named global event. It then
 * waits up to 30 seconds, polling once per second, for processes of that name to disappear, and
 * kills any that remain. When the event does not exist nothing is signalled, but the wait and kill
 * still run.
 */
namespace AcmSetupActions
{
    using AcmConfig.ApplicationSettings;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    internal static class RemoteCommands
    {
        internal static void CloseAcmAdmin()
        {
            SetEvent(AcmIpcInfo.GlobalAdminShutdownEventName);
            WaitForTermination("AdmAdmin");
        }

        internal static void CloseAcmClient()
        {
            SetEvent(AcmIpcInfo.GlobalClientShutdownEventName);
            WaitForTermination("AdmClient");
        }

        private static void SetEvent(string eventName)
        {
            // TryOpenExisting returns false instead of throwing when no running application has
            // created the event.
            if (EventWaitHandle.TryOpenExisting(eventName, out var eventHandle))
            {
                eventHandle.Set();
            }
        }

        /// <summary>
        /// Polls by process name: if the process exits after 3 seconds, the loop returns on the
        /// fourth check; otherwise about 30 checks pass before the kill.
        /// </summary>
        private static void WaitForTermination(string processName)
        {
            var measure = Stopwatch.StartNew();

            while (measure.Elapsed < TimeSpan.FromSeconds(30))
            {
                if (!Process.GetProcessesByName(processName).Any())
                {
                    return;
                }

                Thread.Sleep(TimeSpan.FromSeconds(1));
            }

            // Kill failures are swallowed, so callers never learn whether the processes actually
            // ended.
            foreach (var proc in Process.GetProcessesByName(processName))
            {
                try
                {
                    proc.Kill();
                }
                catch (InvalidOperationException)
                {
                    // The process already terminated, ignore this since we can't do much about it.
                }
                catch (Exception ex) when (ex.IsNotFatal())
                {
                    // if some other failure - ignore this since we can't do much about it.
                }
            }
        }
    }
}
