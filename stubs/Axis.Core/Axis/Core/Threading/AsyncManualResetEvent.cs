// Stand-in for the maker's Axis.Core library: AsyncManualResetEvent, handing on to Nito.AsyncEx.Coordination.
using System.Threading;
using System.Threading.Tasks;

namespace Axis.Core.Threading
{
    public class AsyncManualResetEvent
    {
        private readonly Nito.AsyncEx.AsyncManualResetEvent inner = new Nito.AsyncEx.AsyncManualResetEvent();

        public void Set() => inner.Set();

        public Task WaitAsync(CancellationToken cancellationToken) => inner.WaitAsync(cancellationToken);
    }
}
