using Admin.Components.NetworkLogging;
using Admin.Database;
using Admin.Process;
using Admin.ServiceControl;
using Admin.UI.Commands;
using Admin.UI.DatabaseMaintenance;
using Admin.UI.ValidationRules;
using Axis.UI.UIDispatcher;
using CA.Core.ApplicationSettings;
using System;
using System.Windows.Input;

namespace Admin.UI.Tools
{
    /// <summary>
    /// View model used to invoke actions of 'troubleshoot' tools.
    /// </summary>
    public class ToolsControlViewModel : Axis.UI.Mvvm.ViewModelBase, IToolsControlViewModel
    {
        private readonly IDatabaseMaintenanceService databaseMaintenanceService;
        private readonly IDispatcherService dispatcherService;
        private readonly IServiceControlService serviceControlService;
        private readonly IServiceStatus serviceStatus;
        private readonly IStartupService startupService;
        private readonly Axis.UI.Mvvm.IViewService viewService;
        private readonly IWiresharkService wiresharkService;
        private readonly ILocations locations;
        private System.Threading.CancellationTokenSource networkLoggingCts;
        private readonly TimeSpan networkLoggingTimeout = TimeSpan.FromHours(1);
        private readonly object networkLoggingLock = new object();
        private bool networkLoggingButtonAvailability = true;
        /// <summary>
        /// These two fragments are only used to rewrite the firmware folder path in debug builds.
        /// </summary>
        const string ServiceControlPath = @"AdmAdmin\bin\Debug\FirmwareFiles";
        const string AdmServerPath = @"AdmService\bin\Debug\FirmwareFiles";
        const string PcapngFileExtension = ".pcapng";

        /// <summary>
        /// Creates a new instance of <see cref="ToolsControlViewModel"/>
        /// </summary>
        /// <param name="databaseMaintenanceService">Service to get database health from service</param>
        /// <param name="dispatcherService">Service to wrap execution context to the UI thread</param>
        /// <param name="serviceControlService">Service to control the client service</param>
        /// <param name="serviceStatus">Service to check the current client service status.</param>
        /// <param name="startupService">Service to access startup options (to start as administrator)</param>
        /// <param name="viewService">Service to show messages</param>
        /// <param name="openSystemReportProvider">Factory to create a system report</param>
        public ToolsControlViewModel(
            IDatabaseMaintenanceService databaseMaintenanceService,
            IDispatcherService dispatcherService,
            IServiceControlService serviceControlService,
            IServiceStatus serviceStatus,
            IStartupService startupService,
            Axis.UI.Mvvm.IViewService viewService,
            Func<OpenSystemReportToolCommand> openSystemReportProvider,
            IWiresharkService wiresharkService,
            ILocations locations)
        {
            this.databaseMaintenanceService = databaseMaintenanceService;
            this.dispatcherService = dispatcherService;
            this.serviceControlService = serviceControlService;
            this.serviceStatus = serviceStatus;
            this.startupService = startupService;
            this.viewService = viewService;
            this.wiresharkService = wiresharkService;
            this.locations = locations;
            // Subscribed for the lifetime of the view model and never removed here.
            this.serviceStatus.StatusChanged += ServiceStatusChanged;

            RunMaintenanceCommand = new Axis.UI.Mvvm.RelayCommand(RunDatabaseMaintainer);
            RunSystemReportCommand = openSystemReportProvider();
            // CanExecute reads a plain field, so the button only refreshes once WPF re-queries
            // commands, for example after InvalidateRequerySuggested.
            RunNetworkLoggingCommand = new Axis.UI.Mvvm.RelayCommand(ToggleNetworkLogging, () => networkLoggingButtonAvailability);
            OpenWiresharkUrl = new Axis.UI.Mvvm.RelayCommand((() => System.Diagnostics.Process.Start(WireSharkUrl.ToString())));
            RunFwCleanupCommand = new Axis.UI.Mvvm.RelayCommand(RunFwCleanup);

            // When the capture starts or stops, the button state and text are rebuilt from the
            // service.
            wiresharkService.MonitoringStateChanged += (_, args) => UpdateNetworkLoggingState();

            RegisterValidators(() => DaysToKeepLocalFirmware,
                              new DaysToKeepLocalFirmwareValidation());

            // The default keeps firmware files from the last 180 days; the value is a string so
            // the validator can check the text the user typed.
            DaysToKeepLocalFirmware = "180";
            RemoveFirmwareFilesStatus = Properties.Resources.FirmwareCleanup_Ready;
        }

        /// <summary>
        /// Gets the network logging button text
        /// </summary>
        public string NetworkLoggingButtonText
        {
            get => Get<string>();
            private set => Set(value);
        }

        /// <summary>
        /// Gets the WireShark Url
        /// </summary>
        public Uri WireSharkUrl => new Uri("https://www.wireshark.org/");

        /// <summary>
        /// Gets a value indicating if network logging is enabled
        /// </summary>
        public bool IsNetworkLoggingEnabled
        {
            get => Get<bool>();
            private set => Set(value);
        }

        /// <summary>
        /// Gets a value indicating if network logging is available
        /// </summary>
        public bool IsNetworkLoggingAvailable
        {
            get => Get<bool>();
            private set => Set(value);
        }

        /// <summary>
        /// Gets or sets if the database maintenance UI option is allowed to be used.
        /// </summary>
        public bool IsDatabaseMaintenanceAllowed
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// Gets or sets the time/days that FW should be kept locally
        /// </summary>
        public string DaysToKeepLocalFirmware
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Gets or sets the result of the FW cleanup feature
        /// </summary>
        public string RemoveFirmwareFilesStatus
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Command to run database maintenance
        /// </summary>
        public ICommand RunMaintenanceCommand { get; }

        /// <summary>
        /// Command to run system report
        /// </summary>
        public ICommand RunSystemReportCommand { get; }

        /// <summary>
        /// Command to enable/disable network logging
        /// </summary>
        public ICommand RunNetworkLoggingCommand { get; }

        /// <summary>
        /// Command to open the WireShark Url
        /// </summary>
        public ICommand OpenWiresharkUrl { get; }

        /// <summary>
        /// Command to remove local FW files to recover disk space
        /// </summary>
        public ICommand RunFwCleanupCommand { get; }

        /// <summary>
        /// Call when UI control is loaded
        /// </summary>
        public override void OnLoaded()
        {
            Axis.Core.Logging.Log.Info("OnLoaded, " + nameof(StartupConfiguration) + " = {0}", startupService.StartupOptions);
            UpdateServiceStatus();
            UpdateNetworkLoggingState();

            // The app was restarted elevated with this option, so maintenance runs straight away
            // instead of waiting for another click.
            if (startupService.StartupOptions?.StartupOption == StartupOption.MaintainDatabase)
            {
                // Marked as handled first so maintenance does not start again on a later load.
                startupService.StartupOptions.SetStartCommandHandled();

                Axis.Core.Logging.Log.Info("Running database maintenance as startup command.");
                RunDatabaseMaintainer();
            }
        }

        private bool RunDatabaseMaintenanceAsAdministrator()
        {
            return startupService.RestartAsAdministrator(StartupOption.MaintainDatabase);
        }


        private void RunDatabaseMaintainer()
        {
            Axis.Core.Logging.Log.Info("ControlEvent - Start database maintainer");
            Axis.Core.Logging.Log.Info("Running database maintainer.");
            // If User Account Control (UAC) is on Windows Vista or higher
            if (CA.Core.OS.WindowsVersion.IsUacOS && !Axis.UI.Modules.Uac.UacUtilities.HasAdminPrivileges())
            {
                Axis.Core.Logging.Log.Info("Try Restarting the application as administrator.");
                if (RunDatabaseMaintenanceAsAdministrator())
                {
                    // Admin is restarting (don't quit or dispose because it can lead to messy closing).
                    Axis.Core.Logging.Log.Info("Restarting...");
                }
            }
            else
            {
                var dialogViewModel = new DatabaseMaintenanceDialogViewModel(databaseMaintenanceService, dispatcherService, viewService, serviceControlService);
                // The dialog is queued on the dispatcher, so this method returns before the dialog
                // opens.
                dispatcherService.BeginDispatchOnUIThread(() =>
                {
                    viewService.ShowDialog<DatabaseMaintenanceDialog>(this, dialogViewModel);
                });

            }
        }

        private void RunFwCleanup()
        {
            Axis.Core.Logging.Log.Info("ControlEvent - Clean out locally stored Device Software");
            // Text that does not parse leaves everything untouched and shows no status change.
            if (!Int32.TryParse(DaysToKeepLocalFirmware, out var days))
            {
                //Not possible to convert value to days - cannot progress
                return;
            }
            // Files last written before now minus the given days are deleted; with 180 they must
            // be older than about six months. A negative value moves the cutoff into the future
            // and can remove every file.
            var deleteFirmwareDate = DateTime.Now.AddDays(-days);

            int filesRemoved = 0;

            try
            {
                // Only the top folder is scanned and subfolders are ignored. A file that cannot be
                // removed because of an access or IO error is logged and skipped.
                foreach (var file in System.IO.Directory.GetFiles(GetFirmwareFileDirectory()))
                {
                    if (DateTime.Compare(System.IO.File.GetLastWriteTime(file), deleteFirmwareDate) < 0)
                    {
                        try
                        {
                            System.IO.File.Delete(file);
                            filesRemoved++;
                        }
                        catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
                        {
                            Axis.Core.Logging.Log.Debug("Could not remove FW file: {0}", file);
                        }
                    }
                }
                // The count goes directly in front of the resource text, so that text must bring
                // its own leading space.
                RemoveFirmwareFilesStatus = $"{filesRemoved}{Properties.Resources.FirmwareCleanup_FilesRemoved}";
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                Axis.Core.Logging.Log.Debug("No directory containing local FW files found!");
                Axis.Core.Logging.Log.Debug("Looking for: {0}", GetFirmwareFileDirectory());
                RemoveFirmwareFilesStatus = Properties.Resources.FirmwareCleanup_NoDirectory;
            }
        }

        private void UpdateServiceStatus()
        {
            var status = serviceStatus.CurrentStatus;
            // Maintenance is blocked only while the service is starting or stopping; running and
            // stopped both allow it.
            var allow = (status != System.ServiceProcess.ServiceControllerStatus.StartPending
                      && status != System.ServiceProcess.ServiceControllerStatus.StopPending);

            IsDatabaseMaintenanceAllowed = allow;
        }

        private void ServiceStatusChanged(object sender, EventArgs e)
        {
            UpdateServiceStatus();
            // Makes WPF re-check the CanExecute of every command after a service status change.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private void ToggleNetworkLogging()
        {
            Axis.Core.Logging.Log.Info("ControlEvent - Toggle network logging");
            var state = wiresharkService.IsEnabled ? "enabled" : "disabled";
            Axis.Core.Logging.Log.Info($"Toggling network logging - current state is {state}");

            // Serialises toggles so two clicks cannot both start a capture.
            lock (networkLoggingLock)
            {
                // The button stays disabled until the service reports a state change, which resets
                // it in UpdateNetworkLoggingState.
                networkLoggingButtonAvailability = false;

                if (wiresharkService.IsEnabled)
                {
                    Axis.Core.Logging.Log.Info("Logging enabled - disabling it");
                    // We are already runing, turn off

                    networkLoggingCts?.Cancel();
                    networkLoggingCts = null;
                }
                else
                {
                    // We need to start, ask for a filepath
                    if (!TryRequestFilePath(this, out var filePath))
                    {
                        Axis.Core.Logging.Log.Info($"User canceled the filepath dialog - network logging will not be enabled");
                        // The button is enabled again here because no state change event will
                        // follow.
                        networkLoggingButtonAvailability = true;
                        return;
                    }
                    networkLoggingCts = new System.Threading.CancellationTokenSource(networkLoggingTimeout);

                    Axis.Core.Logging.Log.Info($"Starting networking logging to {filePath}");

                    // This runs without waiting; a fault is passed to FailOnFaulted and is not
                    // observed here.
                    wiresharkService.StartNetworkMonitoringAsync(filePath, networkLoggingCts.Token).FailOnFaulted();
                }
            }
        }

        private void UpdateNetworkLoggingState()
        {
            Axis.Core.Logging.Log.Debug("Updating network logging state");
            IsNetworkLoggingAvailable = wiresharkService.IsAvailable();
            // Any state change turns the button back on whenever capture is available, undoing the
            // lock set in ToggleNetworkLogging.
            networkLoggingButtonAvailability = IsNetworkLoggingAvailable;

            IsNetworkLoggingEnabled = wiresharkService.IsEnabled;
            NetworkLoggingButtonText = IsNetworkLoggingEnabled ? Properties.Resources.NetworkLogging_Stop : Properties.Resources.NetworkLogging_Start;
            Axis.Core.Logging.Log.Debug("Network logging avaiblable: {0}, Network logging enabled: {1}", IsNetworkLoggingAvailable, IsNetworkLoggingEnabled);
        }

        private bool TryRequestFilePath(Axis.UI.Mvvm.IViewModelBase owner, out string filePath)
        {
            filePath = null;
            var saveDialogSettings = new Axis.UI.Mvvm.SaveFileDialogSettings
            {
                AddExtension = true,
                Filter = CA.Core.Text.Txt.I($"Packet capture (*{PcapngFileExtension}) |*{PcapngFileExtension}"),
                InitialDirectory = CA.Core.IO.PathUtilities.GetMyDocumentsPath(),
                FileName = CA.Core.IO.PathUtilities.GetTimestampedFileName("networktrace", PcapngFileExtension, false),
                OverwritePrompt = true,
                RestoreDirectory = true,
                Title = Properties.Resources.NetworkLogging_FileDialogTitle,
                ValidateNames = true,
            };

            // A cancelled dialog returns false or null, and both count as no file chosen.
            if (viewService.ShowSaveFileDialog(owner, saveDialogSettings) != true)
            {
                return false;
            }

            filePath = saveDialogSettings.FileName;
            return true;
        }

        private string GetFirmwareFileDirectory()
        {
            string path = locations.FirmwareFilesFolderPath;
            if (AcmConfig.Build.IsDebug)
            {
                // This code is not ment to be appreciated
                //   it is here to fix a problem for debug builds
                //   since the path is not getting the appropriate path
                //   from FileSystemLocations
                path = path.Replace(ServiceControlPath, AdmServerPath);
            }
            return path;
        }
    }
}
