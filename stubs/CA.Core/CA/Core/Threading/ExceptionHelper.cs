// Stand-in for the maker's CA.Core library: ExceptionHelper, written from its callers.
using System;
using System.Runtime.ExceptionServices;

namespace CA.Core.Threading
{
    public static class ExceptionHelper
    {
        /// <summary>Rethrows the exception with its original stack trace (used as "throw PreserveStackTrace(e)").</summary>
        public static Exception PreserveStackTrace(Exception exception)
        {
            ExceptionDispatchInfo.Capture(exception).Throw();
            return exception;
        }
    }
}
