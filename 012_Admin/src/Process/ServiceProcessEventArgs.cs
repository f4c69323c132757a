/*
 * Event data for ServiceProcess callbacks, wrapping a ProcessResult that is null when the user
 * canceled the launch.
 */
using System;

namespace Admin.Process
{
    public class ServiceProcessEventArgs : EventArgs
    {
        internal ServiceProcessEventArgs(ProcessResult processResult)
        {
            this.ProcessResult = processResult;
        }

        internal ProcessResult ProcessResult { get; private set; }
    }
}
