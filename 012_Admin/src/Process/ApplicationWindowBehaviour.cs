/*
 * Finds another running process with the same name as this one and calls the native
 * AllowSetForegroundWindow for its id, letting that process bring its window to the front. Only
 * the first such process is used; when none exists, nothing happens.
 */
using System.Diagnostics;
using System.Linq;

namespace Admin.Process
{
    public class ApplicationWindowBehaviour : IApplicationWindowBehaviour
    {
        public void AllowSetForegroundWindow()
        {
            var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            var runningProcesses = System.Diagnostics.Process.GetProcessesByName(currentProcess.ProcessName);
            var otherRunningProcess = runningProcesses.FirstOrDefault(process => process.Id != currentProcess.Id);

            if (otherRunningProcess != null)
            {
                NativeMethods.AllowSetForegroundWindow(otherRunningProcess.Id);
            }
        }
    }
}
