using System;

namespace AcsCore.Tests
{
    /// <summary>Runs a Dispose method of a class that has one but does not declare IDisposable.</summary>
    internal sealed class Disposing : IDisposable
    {
        private readonly Action dispose;

        public Disposing(Action dispose)
        {
            this.dispose = dispose;
        }

        public void Dispose() => dispose();
    }
}
