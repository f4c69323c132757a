// Stand-in for the maker's CA.Core library: ExceptionHandler, written from its callers: unhandled and unobserved exceptions go to the log.
using System;
using System.Threading.Tasks;
using Axis.Core.Logging;

namespace CA.Core.Diagnostics
{
    public static class ExceptionHandler
    {
        public static void ActivateExceptionListeners()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Log.Fatal("Unhandled exception: {0}", e.ExceptionObject);
            TaskScheduler.UnobservedTaskException += (sender, e) => Log.Error("Unobserved task exception: {0}", e.Exception);
        }
    }
}
