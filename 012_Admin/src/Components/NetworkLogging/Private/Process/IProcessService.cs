namespace Admin.Components.NetworkLogging.Private.Process
{
    internal interface IProcessService
    {
        /// <summary>
        /// Takes a process built by IWiresharkProcessService.
        /// </summary>
        bool TryStartProcess(IProcessWrapper process);
    }
}
