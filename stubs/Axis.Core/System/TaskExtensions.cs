// Stand-in for the maker's Axis.Core library: the FailOnFaulted extension for tasks nobody awaits, written from its callers.
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Logging;

namespace System
{
    public static class TaskExtensions
    {
        /// <summary>
        /// A task that faults is logged and its exception is thrown again on a thread-pool thread,
        /// so it reaches the process's unhandled-exception handling instead of being lost.
        /// </summary>
        public static void FailOnFaulted(this Task task)
        {
            task.ContinueWith(
                t =>
                {
                    var exception = t.Exception.InnerExceptions.Count == 1 ? t.Exception.InnerException : t.Exception;
                    Log.Fatal(exception);
                    ThreadPool.QueueUserWorkItem(_ => ExceptionDispatchInfo.Capture(exception).Throw());
                },
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
