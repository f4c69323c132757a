/*
 * Runs a command-line admin tool. It registers settings, sets up logging and registry access,
 * parses the options, then runs each requested action in a fixed order: backup, wait-and-start
 * process, service start, stop, restart, then each setting change. The first failing step returns
 * -1 at once, so options later in that order are skipped while earlier ones have already taken
 * effect. Help short-circuits everything and returns 0. If no action option was recognised, the
 * usage text is printed and 0 is returned.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Text.RegularExpressions;
using AcmConfig.ApplicationSettings;
using AcmConfig.RegistryAccess;
using AcmAdminConsole.RegistryAccess;
using AcmAdminConsole.Properties;
using Axis.Log4NetLogger;
using Axis.Net;
using CA.Core;
using CA.Core.ApplicationSettings;
using CA.Core.Diagnostics;
using CA.Core.Environments;
using CA.Core.RegistryAccess;
using WindowsClientApi.Common.IpcRemoteFacades.Acm;

namespace AcmAdminConsole
{
    class Program
    {
        /// <summary>
        /// These are the process exit codes: 0 on success and -1 on any parse or action failure.
        /// </summary>
        const int ReturnOk = 0;
        const int ReturnError = -1;
        /// <summary>
        /// This is how long, in milliseconds, the waitAndStartProcess branch waits for an existing
        /// process to exit; 30000 ms is 30 seconds.
        /// </summary>
        const int ProcessTimeout = 30000;

        /// <summary>
        /// These are the option names matched by CommandLineOptions. Help has three spellings, the
        /// service and backup actions have a short and a long form, and the setting options have
        /// one name each.
        /// </summary>
        const string ShortHelpCommand = "h";
        const string LongHelpCommand = "help";
        const string OtherHelpCommand = "?";
        
        const string ShortBackupCommand = "b";
        const string LongBackupCommand = "backup";

        const string ShortStartCommand = "s";
        const string LongStartCommand = "start";

        const string ShortStopCommand = "q";
        const string LongStopCommand = "stop";

        const string ShortRestartCommand = "r";
        const string LongRestartCommand = "restart";

        const string TelemetryCommand = "telemetry";
        const string PortCommand = "port";
        const string ServerFriendlyNameCommand = "name";

        const string DisableProxyCommand = "disableproxy";
        const string ManualProxyCommand = "manualproxy";
        const string InternetOptionProxyCommand = "internetoptionproxy";

        const string ProxyAddressCommand = "proxyaddress";
        const string ProxyPortCommand = "proxyport";
        const string ProxyUsernameCommand = "proxyusername";
        const string ProxyPasswordCommand = "proxypassword";
        const string BypassProxyCommand = "bypassproxy";
        const string BypassProxyAddressesCommand = "bypassproxyaddresses";
        
        const string BackupCountCommand = "backupcount";
        const string BackupDirCommand = "backupdir";

        /// <summary>
        /// Takes a value of the form path|arguments, which Main splits on the pipe character.
        /// </summary>
        const string WaitAndStartProcess = "waitAndStartProcess";


        /// <summary>
        /// Registers every known option and parses args. The names registered with a trailing '='
        /// are exactly the ones Main later reads with GetOptionArg; the others are only tested with
        /// IsDefined. A parse failure surfaces as CommandLineOptionException, which Main catches
        /// and reports.
        /// </summary>
        static CommandLineOptions GetCommandLineOptions(string[] args)
        {
            var options = new CommandLineOptions(args);
            options.SetOpts(new[] {

                ShortHelpCommand, LongHelpCommand, OtherHelpCommand,

                ShortBackupCommand, LongBackupCommand,

                ShortStartCommand, LongStartCommand,
                ShortStopCommand, LongStopCommand,
                ShortRestartCommand, LongRestartCommand,

                TelemetryCommand + "=", PortCommand + "=", ServerFriendlyNameCommand + "=",
                WaitAndStartProcess + "=", DisableProxyCommand, ManualProxyCommand, InternetOptionProxyCommand,

                ProxyAddressCommand + "=", ProxyPortCommand + "=", ProxyUsernameCommand + "=", ProxyPasswordCommand + "=", BypassProxyCommand + "=", BypassProxyAddressesCommand + "=",

                BackupCountCommand + "=", BackupDirCommand + "=",
            });
            options.Parse();
            return options;
        }


        static void Usage()
        {
            var version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // The assembly location is a full path, so for C:\app\Tool.exe the caption's
            // placeholder receives just Tool.
            Console.WriteLine(String.Format(CultureInfo.CurrentCulture, Resources.Usage_Caption, Path.GetFileNameWithoutExtension(version.FileName)));
            Console.WriteLine();
            Console.WriteLine(Regex.Unescape(Resources.Usage_Help));
            Console.WriteLine(Regex.Unescape(Resources.Usage_Backup));
            Console.WriteLine(Regex.Unescape(Resources.Usage_Start));
            Console.WriteLine(Regex.Unescape(Resources.Usage_Stop));
            Console.WriteLine(Regex.Unescape(Resources.Usage_Restart));
            Console.WriteLine(Regex.Unescape(Resources.Usage_Port));
            Console.WriteLine(Regex.Unescape(Resources.Usage_Name));
            Console.WriteLine(Regex.Unescape(Resources.Usage_UseDisableProxy));
            Console.WriteLine(Regex.Unescape(Resources.Usage_UseManualProxy));
            Console.WriteLine(Regex.Unescape(Resources.Usage_UseInternetOptionProxy));
            Console.WriteLine(Regex.Unescape(Resources.Usage_ProxyAddress));
            Console.WriteLine(Regex.Unescape(Resources.Usage_ProxyPort));
            Console.WriteLine(Regex.Unescape(Resources.Usage_BypassProxy));
            Console.WriteLine(Regex.Unescape(Resources.Usage_ProxyBypassAddresses));
            Console.WriteLine(Regex.Unescape(Resources.Usage_IncreaseMediaProfile));
            Console.WriteLine(Regex.Unescape(Resources.Usage_BackupCount));
            Console.WriteLine(Regex.Unescape(Resources.Usage_BackupDir));
            Console.WriteLine(Regex.Unescape(Resources.Usage_WebServices));
            Console.WriteLine(Regex.Unescape(Resources.Usage_SSL));
            Console.WriteLine(Regex.Unescape(Resources.Usage_MetadataExchange));
            Console.WriteLine(Regex.Unescape(Resources.Usage_WebServicePort));
            Console.WriteLine();
            Console.WriteLine(version.LegalCopyright);
        }

        /// <summary>
        /// Writes to standard error with an 'Error: ' prefix, which keeps failures apart from the
        /// usage text on standard output.
        /// </summary>
        static void ErrorMessage(string message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        /// <summary>
        /// Fills SettingsService with interface-keyed implementations. Main calls this first
        /// because the logging setup reads ILocations, Backup reads IAcmServerIpcInterfaces and
        /// Service reads IProductInformation, all through SettingsService.Get.
        /// </summary>
        static void RegisterSettings()
        {
            SettingsService.Init();
            var productInformation = new AcmProductInformation(AxisProductType.Acm);
            // AcmLocations is built from the same product information instance registered below,
            // so both describe the same product.
            var locations = new AcmLocations(productInformation);
            
            SettingsService.Register<IProductInformation>(productInformation);
            SettingsService.Register<IServerAdminSettings>(new ServerRegistryAccessor(true));
            SettingsService.Register<IAcmServerIpcInterfaces>(new AcmServerIpcInterfaces());
            SettingsService.Register<ILocations>(locations);
        }

        static int Main(string[] args)
        {
            RegisterSettings();

            var locations = SettingsService.Get<ILocations>();

            // Logging is configured before any action runs: the log4net.config template under the
            // product data path is resolved to the current version's server debug log folder and
            // activated.
            Log4NetConfigurationTemplate.GetConfigurationTemplate("log4net.config", AxisEnvironment.ProductDataPath)
                .Resolve(locations.ServerDebugLogFolderPathCurrentVersion)
                .Activate();

            ExceptionHandler.ActivateExceptionListeners();
            RegistryHelper.Initialize(true);
            // This must precede every setting option below, because Operations reads
            // ConsoleRegistry.Server, which is null until Initialize assigns it.
            ConsoleRegistry.Initialize();

            CommandLineOptions commandLineOptions;

            try
            {
                commandLineOptions = GetCommandLineOptions(args);
            }
            catch (CommandLineOptionException cloe)
            {
                ErrorMessage(cloe.Message);
                return ReturnError;
            }

            // Every action branch except waitAndStartProcess clears this flag. If it is still true
            // at the end, the usage text is printed.
            var noValidOpts = true;

            // Print help
            if (commandLineOptions.IsDefined(ShortHelpCommand) ||
                commandLineOptions.IsDefined(LongHelpCommand) ||
                commandLineOptions.IsDefined(OtherHelpCommand))
            {
                // Help takes priority over every other option: usage is printed and nothing else
                // runs, even if action options were also given.
                Usage();
                return ReturnOk;
            }

            // Backup
            if (commandLineOptions.IsDefined(LongBackupCommand) ||
                commandLineOptions.IsDefined(ShortBackupCommand))
            {
                noValidOpts = false;
                // Only RemotingException is caught here. It is reported with its full text and
                // ends the run before any service or setting option is processed.
                try
                {
                    Backup.Execute();
                }
                catch (RemotingException re)
                {
                    ErrorMessage("Backup failed. Could not contact ADM server");
                    ErrorMessage(re.ToString());
                    return ReturnError;
                }
            }

            // This branch leaves noValidOpts unchanged, so when it is the only option given, the
            // usage text is still printed after the process starts.
            if (commandLineOptions.IsDefined(WaitAndStartProcess))
            {
                // Exactly two parts are required. For example, 'C:\app\Tool.exe|-x 1' gives
                // fileName 'C:\app\Tool.exe' and exeArgs '-x 1'. A value with no '|', or with two,
                // is rejected; 'Tool.exe|' passes with empty arguments.
                var args1 = commandLineOptions.GetOptionArg(WaitAndStartProcess).Split('|');
                if (args1.Length != 2)
                {
                    ErrorMessage("Invalid argument length.");
                    return ReturnError;
                }
                                
                var fileName = args1[0];
                var exeArgs = args1[1];

                // Running processes are matched by file name without extension, so for
                // C:\app\Tool.exe any process named Tool counts, whatever its path.
                var processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(fileName));

                // Only the first match is waited on, so if several processes share the name the
                // others may still be running when the new one starts.
                var process = processes.FirstOrDefault();
                if (process != null)
                {
                    // Waits up to ProcessTimeout, which is 30 seconds. If the process is still
                    // running after that, the new process is not started and the run fails.
                    if (!process.WaitForExit(ProcessTimeout))
                    {
                        ErrorMessage("The process is not ending.");
                        return ReturnError;
                    }
                }

                // The new process starts with a hidden window and is not awaited; the remaining
                // options are handled right after Start returns.
                var startInfo = new ProcessStartInfo
                {
                    FileName = fileName,
                    Arguments = exeArgs,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                var p = new Process { StartInfo = startInfo };
                p.Start();
            }

            // Start service
            if (commandLineOptions.IsDefined(ShortStartCommand) ||
                commandLineOptions.IsDefined(LongStartCommand))
            {
                noValidOpts = false;
                // Service.Start brings up the Device Manager service first, then the main service;
                // false from either step ends the run here.
                if (!Service.Start())
                {
                    ErrorMessage("Could not start service.");
                    return ReturnError;
                }
            }

            // Stop service
            if (commandLineOptions.IsDefined(ShortStopCommand) ||
                commandLineOptions.IsDefined(LongStopCommand))
            {
                // If both start and stop are given, start runs first and the services end up
                // stopped.
                noValidOpts = false;
                if (!Service.Stop())
                {
                    ErrorMessage("Could not stop service.");
                    return ReturnError;
                }
            }

            // Restart service
            if (commandLineOptions.IsDefined(ShortRestartCommand) ||
                commandLineOptions.IsDefined(LongRestartCommand))
            {
                noValidOpts = false;
                // Restart is a full Stop followed by Start, so giving start and restart together
                // starts the services and then restarts them.
                if (!Service.Restart())
                {
                    ErrorMessage("Could not restart service.");
                    return ReturnError;
                }
            }

            // Change settings
            if (commandLineOptions.IsDefined(TelemetryCommand))
            {
                // The setting options run after the service actions above, so a restart requested
                // in the same run happens before these values are written.
                noValidOpts = false;
                // ServiceSettings returns false when the text does not parse, for example 'yes'
                // for telemetry.
                if (!ServiceSettings.SetTelemetry(commandLineOptions.GetOptionArg(TelemetryCommand)))
                {
                    ErrorMessage("Could not set Telemetry.");
                    return ReturnError;
                }
            }
            if (commandLineOptions.IsDefined(PortCommand))
            {
                noValidOpts = false;
                if (!ServiceSettings.SetPort(commandLineOptions.GetOptionArg(PortCommand)))
                {
                    ErrorMessage("Could not set port.");
                    return ReturnError;
                }
            }
            if (commandLineOptions.IsDefined(ServerFriendlyNameCommand))
            {
                noValidOpts = false;
                if (!ServiceSettings.SetName(commandLineOptions.GetOptionArg(ServerFriendlyNameCommand)))
                {
                    ErrorMessage("Could not set name.");
                    return ReturnError;
                }
            }
            if (commandLineOptions.IsDefined(DisableProxyCommand))
            {
                noValidOpts = false;
                // The three proxy-type flags are applied in order without any exclusivity check,
                // so if several are given the last write wins: internetoptionproxy over
                // manualproxy over disableproxy.
                Operations.SetProxyType(ProxyType.DisableProxy);
            }
            if (commandLineOptions.IsDefined(ManualProxyCommand))
            {
                noValidOpts = false;
                Operations.SetProxyType(ProxyType.ManualProxy);
            }
            if (commandLineOptions.IsDefined(InternetOptionProxyCommand))
            {
                noValidOpts = false;
                Operations.SetProxyType(ProxyType.Autoconfigure);
            }
            if (commandLineOptions.IsDefined(ProxyAddressCommand))
            {
                noValidOpts = false;
                if (!ServiceSettings.SetProxyAddress(commandLineOptions.GetOptionArg(ProxyAddressCommand)))
                {
                    ErrorMessage("Could not set proxy address.");
                    return ReturnError;
                }
            }
            if (commandLineOptions.IsDefined(ProxyPortCommand))
            {
                noValidOpts = false;
                // An empty proxyport value is accepted and leaves the stored port untouched, as
                // handled in ServiceSettings.SetProxyPort.
                if (!ServiceSettings.SetProxyPort(commandLineOptions.GetOptionArg(ProxyPortCommand)))
                {
                    ErrorMessage("Could not set proxy port.");
                    return ReturnError;
                }
            }
            if (commandLineOptions.IsDefined(ProxyUsernameCommand))
            {
                noValidOpts = false;
                if (!ServiceSettings.SetProxyUsername(commandLineOptions.GetOptionArg(ProxyUsernameCommand)))
                {
                    ErrorMessage("Could not set proxy username.");
                    return ReturnError;
                }
            }
            if (commandLineOptions.IsDefined(ProxyPasswordCommand))
            {
                noValidOpts = false;
                if (!ServiceSettings.SetProxyPassword(commandLineOptions.GetOptionArg(ProxyPasswordCommand)))
                {
                    ErrorMessage("Could not set proxy password.");
                    return ReturnError;
                }
            }
            if (commandLineOptions.IsDefined(BypassProxyCommand))
            {
                noValidOpts = false;
                if (!ServiceSettings.SetBypassProxy(commandLineOptions.GetOptionArg(BypassProxyCommand)))
                {
                    ErrorMessage("Could not set bypass proxy.");
                    return ReturnError;
                }
            }
            if (commandLineOptions.IsDefined(BypassProxyAddressesCommand))
            {
                noValidOpts = false;
                if (!ServiceSettings.SetBypassList(commandLineOptions.GetOptionArg(BypassProxyAddressesCommand)))
                {
                    ErrorMessage("Could not set bypass proxy address list.");
                    return ReturnError;
                }
            }
            if (commandLineOptions.IsDefined(BackupCountCommand))
            {
                noValidOpts = false;
                // Unlike the other settings, a failed backup count or backup directory exits with
                // ReturnError without printing any message.
                if (!ServiceSettings.SetBackupCount(commandLineOptions.GetOptionArg(BackupCountCommand)))
                {
                    return ReturnError;
                }
            }
            if (commandLineOptions.IsDefined(BackupDirCommand))
            {
                noValidOpts = false;
                if (!ServiceSettings.SetBackupDir(commandLineOptions.GetOptionArg(BackupDirCommand)))
                {
                    return ReturnError;
                }
            }

            if (noValidOpts)
            {
                Usage();
            }

            // Reached when every requested action succeeded, or when only help-free, unrecognised
            // input led to the usage text.
            return ReturnOk;
        }
    }      
}
