// Stand-in for the maker's Axis.Core library: LongRunningTask, written from its callers.
using System;
using System.Threading.Tasks;

namespace Axis.Core.Threading
{
    public static class LongRunningTask
    {
        public static Task Run(Action action)
        {
            return Task.Factory.StartNew(action, default, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public static Task<T> Run<T>(Func<T> function)
        {
            return Task.Factory.StartNew(function, default, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }
    }
}
