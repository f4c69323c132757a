// Stand-in for the maker's Axis.Core library: TaskEx, written from its callers, handing on to Task.Run.
using System;
using System.Threading.Tasks;

namespace Axis.Core.Threading
{
    public static class TaskEx
    {
        public static Task<T> Run<T>(Func<T> function) => Task.Run(function);
    }
}
