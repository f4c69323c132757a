using System;

namespace Admin.Components.NetworkLogging.Private.Process
{
    /// <summary>
    /// Forwards every member to the wrapped process. Dispose disposes that process, so the wrapper
    /// owns it.
    /// </summary>
    internal class ProcessWrapper : IProcessWrapper
    {
        private readonly System.Diagnostics.Process process;

        public ProcessWrapper(System.Diagnostics.Process process)
        {
            this.process = process;
        }

        /// <summary>
        /// Process raises Exited only while EnableRaisingEvents is true.
        /// </summary>
        public event EventHandler Exited
        {
            add { process.Exited += value; }
            remove { process.Exited -= value; }
        }

        public bool EnableRaisingEvents
        {
            get { return process.EnableRaisingEvents; }
            set { process.EnableRaisingEvents = value; }
        }

        public bool Start() => process.Start();

        public void Kill() => process.Kill();

        public void WaitForExit() => process.WaitForExit();

        public void Dispose() => process.Dispose();
    }
}
