/*
 * Controls the product's Windows service through a ServiceController looked up by the product
 * display name, and installs or uninstalls it from an executable path with the framework's managed
 * installer. Stop falls back to killing processes by executable path when the controlled stop
 * fails. Uninstall always calls Stop before running the uninstaller. Each operation logs its
 * progress and reports its outcome as a bool; only the exception types each method catches are
 * turned into false.
 */
namespace AcmSetupActions
{
    using Axis.Core.Logging;
    using CA.Core.ApplicationSettings;
    using CA.Core.ServerProcess;
    using System;
    using System.Configuration.Install;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.ServiceProcess;

    /// <summary>
    /// The class handling different actions on the service.
    /// </summary>
    public static class ActionService
    {
        /// <summary>
        /// KillProcess counts attempts with j from 0 up to and including KillRetryCount, and after
        /// each Kill it waits up to KillWaitMilliseconds for the process to exit.
        /// </summary>
        private const int KillRetryCount = 5;
        private const int KillWaitMilliseconds = 5000;

        /// <summary>
        /// Looked up anew on every access from the registered product information, so settings must
        /// be registered, as MainApp does, before any method here runs; callers treat null as no
        /// service found.
        /// </summary>
        private static ServiceController ServerService => ServiceHelper.GetService(SettingsService.Get<IProductInformation>().ProductDisplayName);

        /// <summary>
        /// Starts the server service.
        /// </summary>
        /// <returns>True if successful.</returns>
        public static bool Start()
        {
            // Only InvalidOperationException from ServiceController.Start is turned into false;
            // other exceptions reach the caller. Start does not wait for the Running state, so
            // true means the start request was accepted.
            var service = ServerService;
            if (service == null)
            {
                return false;
            }

            try
            {
                service.Start();
            }
            catch (InvalidOperationException ex)
            {
                Axis.Core.Logging.Log.Error("Error when starting Contoso Device Manager service. {0}", ex);
                return false;
            }

            Axis.Core.Logging.Log.Info("Contoso Device Manager service successfully started");
            return true;
        }

        /// <summary>
        /// Stops a service.
        /// </summary>
        /// <param name="servicePath">Path to service.</param>
        /// <returns>True if successful.</returns>
        public static bool Stop(string servicePath)
        {
            Axis.Core.Logging.Log.Info("Stopping {0} ...", servicePath);
            // Returns false only when no service controller is found. When
            // ServiceHelper.StopService reports failure and a path was given, matching processes
            // are killed, but the kill result is not checked, so the method returns true from here
            // on.
            var service = ServerService;
            if (service == null)
            {
                Axis.Core.Logging.Log.Info("ServerService is null");
                return false;
            }

            if (!ServiceHelper.StopService(service))
            {
                if (servicePath != null)
                {
                    KillProcess(servicePath);
                }
            }

            Axis.Core.Logging.Log.Info("Stopped {0}", servicePath);
            return true;
        }

        /// <summary>
        /// Installs a service.
        /// </summary>
        /// <param name="servicePath">Path to service.</param>
        /// <param name="setRecoveryActions">If recovery actions shoould be set.</param>
        /// <returns>True if successful.</returns>
        public static bool Install(string servicePath, bool setRecoveryActions)
        {
            // Runs the installer classes in the assembly at servicePath through
            // ManagedInstallerClass.InstallHelper. When asked, it applies the recovery actions
            // Restart, Restart, None to the service named by the product display name. Only
            // InvalidOperationException becomes false.
            Axis.Core.Logging.Log.Info("Installing service - " + servicePath);
            try
            {
                ManagedInstallerClass.InstallHelper(new[] { servicePath });

                if (setRecoveryActions)
                {
                    Axis.Core.Logging.Log.Info("Setting recovery actions");
                    RecoveryActions.Set(RecoveryActions.Restart, RecoveryActions.Restart, RecoveryActions.None, SettingsService.Get<IProductInformation>().ProductDisplayName);
                }
            }
            catch (InvalidOperationException ex)
            {
                Axis.Core.Logging.Log.Error("Install server failed. {0}", ex);
                return false;
            }

            Axis.Core.Logging.Log.Info("Service successfully installed");
            return true;
        }

        /// <summary>
        /// Uninstalls a service.
        /// </summary>
        /// <param name="servicePath">Path to service.</param>
        /// <returns>True if successful.</returns>
        public static bool Uninstall(string servicePath)
        {
            // Stops the service first and ignores that result, then runs the installer with /u;
            // any exception that IsNotFatal accepts becomes false.
            Axis.Core.Logging.Log.Info("Uninstalling service - " + servicePath);

            Stop(servicePath);

            try
            {
                ManagedInstallerClass.InstallHelper(new[] { "/u", servicePath });
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Axis.Core.Logging.Log.Error("Uninstall server failed. {0}", ex);
                return false;
            }

            Axis.Core.Logging.Log.Info("Service successfully uninstalled");
            return true;
        }

        /// <summary>
        /// Terminates all instances of process with given path.
        /// </summary>
        /// <param name="path">Process path.</param>
        /// <returns>True if successful.</returns>
        public static bool KillProcess(string path)
        {
            // Lists processes whose name equals the file name without extension, and acts only on
            // the first whose main module path matches the full path, ignoring case; for example,
            // C:\svc\Foo.exe matches processes named Foo started from that file. Returns true when
            // no such process runs or the kill succeeds, and false when the process is still
            // listed after every attempt or an exception is caught.
            try
            {
                string serviceName = Path.GetFileNameWithoutExtension(path);
                var pathInfo = new FileInfo(path);
                var runProcesses = Process.GetProcessesByName(serviceName);

                for (int i = 0; i < runProcesses.Length; i++)
                {
                    var runProcess = runProcesses[i];

                    // Any exception in this lookup, including one from reading MainModule, is
                    // handled by the outer catch and yields false.
                    if (runProcess.MainModule.FileName.Equals(pathInfo.FullName, StringComparison.OrdinalIgnoreCase))
                    {
                        Axis.Core.Logging.Log.Info("Kill process: {0} with Id: {1}", serviceName, runProcess.Id);

                        for (int j = 0; j <= KillRetryCount; j++)
                        {
                            Axis.Core.Logging.Log.Info("Trying to kill attempt {0} of {1}", j + 1, KillRetryCount);

                            try
                            {
                                runProcess.Kill();
                            }
                            catch (InvalidOperationException)
                            {
                                // Kill throws InvalidOperationException when the process has
                                // already exited, which counts as success.
                                return true;
                            }

                            Axis.Core.Logging.Log.Info("Waiting for process to stop");
                            runProcess.WaitForExit(KillWaitMilliseconds);
                            Axis.Core.Logging.Log.Info("Waited for process to stop.");

                            Axis.Core.Logging.Log.Info("Checking if the process is killed.");
                            // Checks by id against a fresh list of processes rather than trusting
                            // the Process object.
                            if (Process.GetProcesses().Any(p => p.Id == runProcess.Id))
                            {
                                Axis.Core.Logging.Log.Info("Unable to kill the process.");
                            }
                            else
                            {
                                Axis.Core.Logging.Log.Info("The process is killed.");
                                return true;
                            }
                        }

                        // The process was still listed after the last attempt.
                        return false;
                    }
                }
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Axis.Core.Logging.Log.Error("Error when killing process: {0}, Exception: {1}", path, ex.ToString());
                return false;
            }

            // No running process had the given path, so there was nothing to kill.
            return true;
        }
    }
}
