// Stand-in for the maker's Axis.Core library: Progress, written from its callers (a null handler drops the reports).
using System;

namespace Axis.Core.Threading
{
    public class Progress<T> : IPartialResult<T>
    {
        private readonly Action<T> handler;

        public Progress(Action<T> handler)
        {
            this.handler = handler;
        }

        public void Report(T value)
        {
            handler?.Invoke(value);
        }
    }
}
