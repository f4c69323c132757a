/*
 * Starts a Wireshark capture into a log file and keeps it running until the caller's cancellation
 * token is canceled, then kills and disposes the process. StartNetworkMonitoringAsync refuses to
 * start when Wireshark is missing or a capture is already on. StartAsync builds the arguments,
 * hooks cancellation to Stop and starts the process under processLock. The task it returns stays
 * pending until Stop cancels it. IsEnabled turns true after a successful start and false only when
 * the process raises Exited, and MonitoringStateChanged is raised at both points.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Admin.Components.NetworkLogging.Private.Process;

namespace Admin.Components.NetworkLogging.Private
{
    internal class WiresharkService : IWiresharkService
    {
        public WiresharkService(IWiresharkProcessService wiresharkProcessService, IProcessService processService)
        {
            this.wiresharkProcessService = wiresharkProcessService;
            this.processService = processService;
        }

        public event EventHandler<EventArgs> MonitoringStateChanged;
        
        /// <summary>
        /// Has its own lock apart from processLock because the Exited handler writes it while
        /// callers may be reading it.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                lock (this.isEnabledLock)
                {
                    return this.isEnabled;
                }
            }

            private set
            {
                lock (this.isEnabledLock)
                {
                    this.isEnabled = value;
                }
            }
        }

        /// <summary>
        /// The returned task is already complete when nothing was started. Otherwise it ends as
        /// canceled once ct is canceled. ct must be cancelable because cancellation is the only way
        /// this class stops a capture.
        /// </summary>
        public Task StartNetworkMonitoringAsync(string logFilePath, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(logFilePath);
            Asserter.Requires(ct.CanBeCanceled,
                "The cancellation token must be cancelable to stop the network logging when finished.");

            if (!this.wiresharkProcessService.IsWireSharkInstalled())
            {
                Log.Warn("Cannot start network monitoring, Wireshark is not installed");
                return Task.CompletedTask;
            }

            // This refuses a second start while a capture runs, so two processes never write to
            // the log at once through this service.
            if (this.IsEnabled)
            {
                Log.Warn("Cannot start network monitoring, logging is already enabled");
                return Task.CompletedTask;
            }
            
            return this.StartAsync(ct, logFilePath);
        }
        
        public bool IsAvailable()
        {
            return this.wiresharkProcessService.IsWireSharkInstalled();
        }
        
        private Task StartAsync(CancellationToken ct, string logFilePath)
        {
            var captureArguments = this.wiresharkProcessService.GetWiresharkStartArguments(logFilePath);
            
            var tcs = new TaskCompletionSource<object>(); // we cannot wait on a cancellationToken, so we need a wrapper, which can react to cancellation.
            // On cancellation, Stop kills the process and cancels tcs, which releases whoever
            // awaits the returned task.
            ct.Register(() => this.Stop(tcs));

            lock (this.processLock)
            {
                // The out argument writes straight into the field, so a wrapper that was created
                // but failed to start still sits there; a later Stop kills it, catches the
                // resulting exception and disposes it.
                if (this.TryStartWireshark(captureArguments, out this.wiresharkProcessWrapper))
                {
                    // IsEnabled is set before the event is raised so that handlers already read
                    // true.
                    this.IsEnabled = true;
                    this.MonitoringStateChanged?.Invoke(this, EventArgs.Empty);
                    
                    return tcs.Task;
                }
            }

            Log.Warn("Network logging was not started");
            
            return Task.CompletedTask;
        }

        /// <summary>
        /// EnableRaisingEvents is set and the Exited handler attached before the process is
        /// started, so an exit right after start is not missed. The method returns false if either
        /// creation or start fails.
        /// </summary>
        private bool TryStartWireshark(string captureArguments, out IProcessWrapper result)
        {
            if (!this.wiresharkProcessService.TryCreateWiresharkProcess(captureArguments, out result))
            {
                return false;
            }
                
            result.EnableRaisingEvents = true;
            result.Exited += this.NotifyProcessExited;
                
            return this.processService.TryStartProcess(result);
        }

        /// <summary>
        /// Runs under processLock so it cannot interleave with the start block. It kills the
        /// process and waits for it to end before disposing it. The finally always disposes the
        /// wrapper and clears the field, even when Kill throws, so the next start begins with no
        /// process.
        /// </summary>
        private void Stop(TaskCompletionSource<object> tcs)
        {
            lock (this.processLock)
            {
                try
                {
                    this.wiresharkProcessWrapper?.Kill();
                    this.wiresharkProcessWrapper?.WaitForExit();
                }
                catch (InvalidOperationException ex)
                {
                    // Kill may throw an InvalidOperationException if the process has not been started yet,
                    // or if the ThreadExit event was triggered during runtime before this method was called.
                    Log.Warn("Error when closing wireshark: {0}", ex);
                }
                catch (Exception ex) when (ex.IsNotFatal())
                {
                    Log.Warn("Error when closing wireshark: {0}", ex);
                }
                finally
                {
                    this.wiresharkProcessWrapper?.Dispose();
                    this.wiresharkProcessWrapper = null;
                }
            }

            // TrySetCanceled does not throw if the task has already completed, and it runs outside
            // the lock.
            tcs.TrySetCanceled();
        }

        /// <summary>
        /// Runs for every exit, whether Stop killed the process or it ended by itself, and it is
        /// the only place IsEnabled goes back to false.
        /// </summary>
        private void NotifyProcessExited(object sender, EventArgs args)
        {
            this.IsEnabled = false;
            this.MonitoringStateChanged?.Invoke(this, EventArgs.Empty);
        }

        private readonly IWiresharkProcessService wiresharkProcessService;
        private readonly IProcessService processService;
        
        private bool isEnabled;
        
        /// <summary>
        /// The running capture process, or null when there is none; read and written only under
        /// processLock.
        /// </summary>
        private IProcessWrapper wiresharkProcessWrapper = null;

        private readonly object processLock = new object();
        private readonly object isEnabledLock = new object();
    }
}
