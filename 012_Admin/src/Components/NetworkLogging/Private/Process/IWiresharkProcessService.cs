namespace Admin.Components.NetworkLogging.Private.Process
{
    internal interface IWiresharkProcessService
    {
        bool IsWireSharkInstalled();

        string GetWiresharkStartArguments(string logFilePath);

        /// <summary>
        /// When this returns false, process is null. WiresharkProcessService returns false when
        /// dumpcap cannot be found.
        /// </summary>
        bool TryCreateWiresharkProcess(string captureArguments, out IProcessWrapper process);
    }
}
