/*
 * Turns a setup command line into one service, process, auto-start or registry action and maps the
 * outcome to a process exit code: 0 for success, 1 for failure, or 2 from the registry upgrade.
 * The first argument picks the action by exact, case-sensitive match. Each action then reads its
 * own parameters from the argument array the constructor keeps. Failures are logged together with
 * the whole argument list through ReportError, which also supplies the failure code.
 */
namespace AcmSetupActions
{
    using Axis.Core.Logging;
    using System;

    public class ActionHandler
    {
        /// <summary>
        /// Whole command line with the action name first; the action methods index into it
        /// directly, so positions 1 to 3 carry their parameters.
        /// </summary>
        private string[] args;

        public ActionHandler(string[] args)
        {
            this.args = args;
        }

        /// <summary>
        /// Dispatches on args[0] with ordinal comparison, so "startservice" matches nothing. An
        /// unrecognised action is logged as an error but still yields 0, and ExitAdmin and
        /// ExitClient always yield 0 because closing the applications reports no result.
        /// </summary>
        public int Run()
        {
            Log.Info("Argument into SetupActions: '{0}'", string.Join("|", args));

            // An empty command line has nothing to dispatch and exits with 1.
            if (args.Length < 1)
            {
                return ReportError("No arguments into SetupActions", args);
            }

            string actionString = args[0];

            if (actionString.Equals("StartService", StringComparison.Ordinal))
            {
                return StartService();
            }

            if (actionString.Equals("StopService", StringComparison.Ordinal))
            {
                return StopService();
            }

            if (actionString.Equals("KillAuxiliaryService", StringComparison.Ordinal))
            {
                return KillAuxiliaryService();
            }

            if (actionString.Equals("InstallService", StringComparison.Ordinal))
            {
                return InstallService();
            }

            if (actionString.Equals("UninstallService", StringComparison.Ordinal))
            {
                return UninstallService();
            }

            if (actionString.Equals("AutoStart", StringComparison.Ordinal))
            {
                return AutoStart();
            }

            if (actionString.Equals("ExitAdmin", StringComparison.Ordinal))
            {
                RemoteCommands.CloseAcmAdmin();
                return 0;
            }

            if (actionString.Equals("ExitClient", StringComparison.Ordinal))
            {
                RemoteCommands.CloseAcmClient();
                return 0;
            }

            if (actionString.Equals("InstallOrUpgradeServerRegistry", StringComparison.Ordinal))
            {
                // Passes through the registry service's own code, 0 or 2.
                return RegistryService.InstallOrUpgradeServerRegistry();
            }

            Axis.Core.Logging.Log.Error("Unknown argument to SetupActions: '{0}'", actionString);
            return 0;
        }

        private static int StartService()
        {
            if (ActionService.Start())
            {
                Axis.Core.Logging.Log.Info("Service successfully started.");
                return 0;
            }
            else
            {
                Axis.Core.Logging.Log.Error("Error when starting service.");
                return 1;
            }
        }

        /// <summary>
        /// The optional second argument is the service executable path; ActionService.Stop uses it
        /// only to kill matching processes when the controlled stop fails, so without it the
        /// service controller alone is used.
        /// </summary>
        private int StopService()
        {
            if (ActionService.Stop(args.Length > 1 ? args[1] : null))
            {
                Axis.Core.Logging.Log.Info("Service successfully stopped.");
                return 0;
            }

            return ReportError("Error when stopping service.", args);
        }

        /// <summary>
        /// Needs exactly two arguments, for example KillAuxiliaryService C:\dir\aux.exe, where the
        /// path selects which running process is killed.
        /// </summary>
        private int KillAuxiliaryService()
        {
            if (args.Length != 2)
            {
                return ReportError("Wrong number of arguments specified for KillAuxiliaryService", args);
            }

            if (ActionService.KillProcess(args[1]))
            {
                Axis.Core.Logging.Log.Info("Auxiliary service successfully stopped.");
                return 0;
            }

            return ReportError("Error when stopping auxiliary service.", args);
        }

        /// <summary>
        /// Takes the service executable path and a boolean text read by Boolean.Parse, such as
        /// "true", that turns recovery actions on. Success needs both the install and the start
        /// that follows it; if only the start fails, 1 is returned and the service is left
        /// installed.
        /// </summary>
        private int InstallService()
        {
            if (args.Length < 2)
            {
                return ReportError("No arguments for service path into SetupActions", args);
            }

            if (ActionService.Install(args[1], Boolean.Parse(args[2])))
            {
                if (ActionService.Start())
                {
                    Axis.Core.Logging.Log.Info("Service successfully installed.");
                    return 0;
                }
            }

            return ReportError("Error when installing service.", args);
        }

        private int UninstallService()
        {
            if (args.Length < 2)
            {
                return ReportError("No arguments for service path into SetupActions", args);
            }

            if (ActionService.Uninstall(args[1]))
            {
                return 0;
            }

            return ReportError("Error when uninstalling service.", args);
        }

        /// <summary>
        /// Sub-commands are told apart by name and argument count: Add with task name and file path
        /// (4 arguments), Remove or Run with task name (3 arguments). For example, AutoStart Add
        /// MyTask C:\app.exe registers a logon task; any other shape logs an error and returns 1.
        /// </summary>
        private int AutoStart()
        {
            if (args[1] == "Add" && args.Length == 4)
            {
                return ScheduledTask.AddStartOnLogOn(args[2], args[3]);
            }
            else if (args[1] == "Remove" && args.Length == 3)
            {
                return ScheduledTask.Remove(args[2]);
            }
            else if (args[1] == "Run" && args.Length == 3)
            {
                return ScheduledTask.Run(args[2]);
            }

            return ReportError("Invalid arguments specified for auto start", args);
        }

        /// <summary>
        /// Logs the message with the arguments joined by spaces and returns 1, so callers can
        /// return its result directly as the exit code.
        /// </summary>
        private static int ReportError(string message, string[] args)
        {
            Axis.Core.Logging.Log.Error("ReportError - {0}. Args: '{1}'", message, string.Join(" ", args));
            return 1;
        }
    }
}
