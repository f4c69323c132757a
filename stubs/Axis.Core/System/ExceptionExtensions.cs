// Stand-in for the maker's Axis.Core library: the IsNotFatal extension, written from its callers.
using System.Threading;

namespace System
{
    public static class ExceptionExtensions
    {
        public static bool IsNotFatal(this Exception exception)
        {
            return !(exception is OutOfMemoryException
                     || exception is StackOverflowException
                     || exception is AccessViolationException
                     || exception is ThreadAbortException);
        }
    }
}
