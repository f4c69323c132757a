using System;

namespace Admin.Components.NetworkLogging.Private.Process
{
    /// <summary>
    /// The members of a started process the network logging uses.
    /// </summary>
    internal interface IProcessWrapper : IDisposable
    {
        event EventHandler Exited;

        bool EnableRaisingEvents { get; set; }

        bool Start();

        void Kill();

        void WaitForExit();
    }
}
