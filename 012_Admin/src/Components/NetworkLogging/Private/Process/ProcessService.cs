using System;
using Axis.Core.Logging;

namespace Admin.Components.NetworkLogging.Private.Process
{
    internal class ProcessService : IProcessService
    {
        /// <summary>
        /// False when the process could not be started; the reason is logged.
        /// </summary>
        public bool TryStartProcess(IProcessWrapper process)
        {
            try
            {
                return process.Start();
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn("Could not start process: {0}", ex);
                return false;
            }
        }
    }
}
