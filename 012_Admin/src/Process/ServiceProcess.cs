/*
 * Runs a console executable asynchronously and reports its outcome through a callback. Start
 * checks its arguments and queues StartDelegate through the delegate BeginInvoke pattern, passing
 * the caller's callback as async state. StartDelegate resolves the file against the application's
 * startup folder, runs the process hidden and waits for it to exit. It then maps the exit code or
 * launch failure to a ProcessResult. StartCallback runs when the work completes, collects the
 * result with EndInvoke and passes it to the callback with a null sender.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Messaging;
using Axis.Core.Logging;
using Forms = System.Windows.Forms;

namespace Admin.Process
{
    internal static class ServiceProcess
    {
        /// <summary>
        /// Win32 native error code compared against a launch failure to detect that the user
        /// declined to start the process.
        /// </summary>
        private static readonly int ErrorCanceled = 1223;

        public static void Start(string filePath, string args, EventHandler<ServiceProcessEventArgs> callback)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }
            Log.Debug("Start: {0} {1}", filePath, args);

            var process = new ProcessDelegate(StartDelegate);
            // Returns immediately; the callback is carried as async state and read back in
            // StartCallback.
            process.BeginInvoke(filePath, args, StartCallback, callback);
        }

        private static ProcessResult StartDelegate(string filePath, string args)
        {
            try
            {
                var process = GetProcess(filePath, args);
                process.Start();
                // Blocks the worker thread until the console exits, so the callback fires only
                // after the command has finished.
                process.WaitForExit();

                return new ProcessResult(IsProcessSuccessful(process));
            }
            catch (Win32Exception ex)
            {
                Log.Error("Starting process communicating with service failed. {0}", ex);
                if (ex.NativeErrorCode == ErrorCanceled)
                {
                    // Null rather than a failed result, so callbacks receive a
                    // ServiceProcessEventArgs whose ProcessResult is null when the launch was
                    // canceled.
                    return null;
                }
            }
            // Any other Win32Exception is logged and reported as an unsuccessful run; other
            // exception types propagate and are rethrown by EndInvoke in StartCallback.
            return new ProcessResult(false);
        }

        private static System.Diagnostics.Process GetProcess(string filePath, string args)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(Forms.Application.StartupPath, filePath),
                Arguments = args,
                WindowStyle = ProcessWindowStyle.Hidden
            };

            var process = new System.Diagnostics.Process { StartInfo = startInfo };

            return process;
        }

        private static bool IsProcessSuccessful(System.Diagnostics.Process process)
        {
            const int Successful = 0;
            return process.ExitCode == Successful;
        }

        private static void StartCallback(IAsyncResult asyncResult)
        {
            var asyncResultNoRes = (AsyncResult)asyncResult;
            var process = (ProcessDelegate)asyncResultNoRes.AsyncDelegate;

            var callback = asyncResult.AsyncState as EventHandler<ServiceProcessEventArgs>;
            // EndInvoke must be called to get the delegate's return value; it rethrows any
            // exception StartDelegate did not catch.
            var result = process.EndInvoke(asyncResult);

            if (callback != null)
            {
                callback.Invoke(null, new ServiceProcessEventArgs(result));
            }
        }

        private delegate ProcessResult ProcessDelegate(string fileName, string args);
    }
}
