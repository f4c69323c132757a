/*
 * Runs one database maintenance pass when its dialog loads. If the service is running, it asks the
 * user and stops it; it then fetches maintenance info, checks disk space, asks for confirmation
 * and runs maintenance with progress reporting. A service that was running is started again
 * afterwards. Each step writes timestamped lines to MaintenanceOutputText through AppendToOutput,
 * and errors are also shown in message boxes. A declined or failed step skips the maintenance
 * itself, but a service that was stopped is still started again. IsFinished becomes true only
 * after the whole sequence returns, which is what lets the dialog close.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Admin.Data;
using Admin.Database;
using Admin.ServiceControl;
using Admin.UI.Database;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.UI.Mvvm;
using Axis.UI.UIDispatcher;
using CA.Core.Properties;
using DatabaseMaintenance;
using global::DatabaseMaintenance.Exceptions;

namespace Admin.UI.DatabaseMaintenance
{
    public class DatabaseMaintenanceDialogViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Used as the limit for both stopping and starting the service.
        /// </summary>
        static readonly TimeSpan ServiceTimeout = TimeSpan.FromSeconds(120);

        readonly IDatabaseMaintenanceService databaseMaintenanceService;
        readonly IDispatcherService dispatcherService;
        readonly IViewService viewService;
        readonly IServiceControlService serviceControlService;
        /// <summary>
        /// Set by GetMaintenanceInfoAsync before any progress is reported; for example, 4 step
        /// names and 2 database files give 8 steps, and each message then adds 12.5 percent.
        /// </summary>
        int numberOfSteps;

        public DatabaseMaintenanceDialogViewModel(IDatabaseMaintenanceService databaseMaintenanceService
            , IDispatcherService dispatcherService
            , IViewService viewService
            , IServiceControlService serviceControlService)
        {
            this.databaseMaintenanceService = databaseMaintenanceService;
            this.dispatcherService = dispatcherService;
            this.viewService = viewService;
            this.serviceControlService = serviceControlService;

            IsFinished = false;
            ProgressValue = 0;
        }

        public bool IsFinished
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public string MaintenanceOutputText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public double ProgressValue
        {
            get { return Get<double>(); }
            set { Set(value); }
        }

        public Visibility ProgressBarVisibility
        {
            get { return Get<Visibility>(); }
            set { Set(value); }
        }

        public override async Task OnLoadedAsync()
        {
            await StartDatabaseMaintenanceAsync();

            // Set even when the run was canceled or failed, so the dialog can always be closed
            // once the sequence ends and the bar shows full.
            IsFinished = true;
            ProgressValue = 100;
        }

        async Task StartDatabaseMaintenanceAsync()
        {
            bool wasRunning = serviceControlService.IsServiceRunning;
            // The question is asked only when the service is running, and a stop is attempted only
            // after Yes. Returning here leaves the service in its current state, so no restart is
            // needed.
            if (wasRunning && (!ShouldServiceBeStopped() || await TryStopServiceAsync() == false))
            {
                return;
            }

            MaintenanceInfo maintenanceInfo = await GetMaintenanceInfoAsync();
            // Disk space is checked before the user is asked, so the run question appears only
            // when maintenance could actually proceed.
            if (maintenanceInfo != null && await DiskHasEnoughSpaceAsync(maintenanceInfo) && ShouldMaintenanceBeRun(maintenanceInfo))
            {
                await RunDatabaseMaintenanceAsync(maintenanceInfo);
            }

            // The service is restarted whatever the maintenance outcome, including a failed info
            // lookup or a declined run.
            if (wasRunning)
            {
                await StartServiceAsync();
            }
        }

        bool ShouldServiceBeStopped()
        {
            MessageBoxResult result = viewService.ShowMessageBox(this,
                Properties.Resources.DatabaseMaintainer_StopServiceQuestion,
                Properties.Resources.DatabaseMaintainer_DatabaseMaintenance,
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);
            if (result == MessageBoxResult.No)
            {
                AppendToOutput(Properties.Resources.DatabaseMaintainer_CanceledByUser);
            }

            // Only an explicit Yes proceeds; any other result counts as a refusal.
            return result == MessageBoxResult.Yes;
        }

        async Task RunDatabaseMaintenanceAsync(MaintenanceInfo maintenanceInfo)
        {
            AppendToOutput(Properties.Resources.DatabaseMaintainer_StartingMaintenance);
            // Each partial result is forwarded to ReportProgress, which handles moving the update
            // to the UI thread.
            IPartialResult<MaintenanceProgress> progress = new Axis.Core.Threading.Progress<MaintenanceProgress>(ReportProgress);
            ProgressBarVisibility = Visibility.Visible;
            MaintenanceResult result = await databaseMaintenanceService.MaintainDatabaseAsync(maintenanceInfo, progress);
            // Any result other than Success is turned into a message, written to the output and
            // shown in an error box.
            if (result != MaintenanceResult.Success)
            {
                string resultMessage = MessageConverter.MaintenanceResultToMessage(result);
                AppendToOutput(resultMessage);
                AppendToOutput(Properties.Resources.DatabaseMaintainer_MaintenanceFailed);
                viewService.ShowMessageBox(this,
                    resultMessage,
                    Properties.Resources.DatabaseMaintainer_DatabaseMaintenance,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
            else
            {
                AppendToOutput(Properties.Resources.DatabaseMaintainer_MaintenanceCompletedSuccessfully);
            }
        }

        async Task<MaintenanceInfo> GetMaintenanceInfoAsync()
        {
            MaintenanceInfo maintenanceInfo;
            try
            {
                maintenanceInfo = await databaseMaintenanceService.GetMaintenanceInfoAsync();
            }
            catch (DatabaseNotFoundException ex)
            {
                Log.Error("The database is not found: {0}", ex.Message);
                AppendToOutput(Properties.Resources.DatabaseMaintainer_CantFindTheDatabase);
                AppendToOutput(Properties.Resources.DatabaseMaintainer_MaintenanceFailed);

                return null;
            }
            catch (DatabaseConnectException ex)
            {
                Log.Error("Can't connect to the database: {0}", ex.Message);
                AppendToOutput(Properties.Resources.DatabaseMaintainer_CantConnectToTheDatabase);
                AppendToOutput(Properties.Resources.DatabaseMaintainer_MaintenanceFailed);

                return null;
            }

            // One step per maintenance step name for each database file, which fixes how far each
            // progress message moves the bar.
            numberOfSteps = Enum.GetNames(typeof(MaintenanceProgressStep)).Length * maintenanceInfo.DatabaseFileCount;

            return maintenanceInfo;
        }

        async Task<bool> DiskHasEnoughSpaceAsync(MaintenanceInfo maintenanceInfo)
        {
            long totalDatabaseSize = maintenanceInfo.DatabaseSize;
            if (await databaseMaintenanceService.DiskHasEnoughSpaceAsync(totalDatabaseSize) == false)
            {
                // The required space is shown in readable units; for example, 2147483648 bytes
                // gives "2.00 GB".
                string freeSpaceText = DataSizeConverter.GetByteSizeText(databaseMaintenanceService.GetMinimumFreeSpace(totalDatabaseSize));
                string message = Properties.Resources.DatabaseMaintainer_MinimumDiskspaceMessage.FormatUI(freeSpaceText);
                AppendToOutput(message);
                AppendToOutput(Properties.Resources.DatabaseMaintainer_MaintenanceFailed);
                viewService.ShowMessageBox(this,
                    message,
                    Properties.Resources.DatabaseMaintainer_DatabaseMaintenance,
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);

                return false;
            }

            return true;
        }

        bool ShouldMaintenanceBeRun(MaintenanceInfo maintenanceInfo)
        {
            // The estimated maximum time is inserted into the question using the current culture.
            string message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DatabaseMaintainer_RunQuestion, maintenanceInfo.EstimatedMaxTime);
            MessageBoxResult result = viewService.ShowMessageBox(this,
                message,
                Properties.Resources.DatabaseMaintainer_DatabaseMaintenance,
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);
            if (result == MessageBoxResult.No)
            {
                AppendToOutput(Properties.Resources.DatabaseMaintainer_CanceledByUser);
            }

            return result == MessageBoxResult.Yes;
        }

        async Task StartServiceAsync()
        {
            AppendToOutput(Properties.Resources.Maintenance_StartingService);
            // The start outcome is only written to the output; no message box is shown.
            bool started = await serviceControlService.StartServiceAsync(ServiceTimeout);
            AppendToOutput(started
                               ? Properties.Resources.Maintenance_ServiceSuccessfullyStarted
                               : Properties.Resources.Maintenance_CouldNotStartService);
        }

        async Task<bool> TryStopServiceAsync()
        {
            AppendToOutput(Properties.Resources.Maintenance_StoppingService);
            bool stopped = await serviceControlService.StopServiceAsync(ServiceTimeout);
            if (stopped)
            {
                AppendToOutput(Properties.Resources.Maintenance_ServiceSuccessfullyStopped);
            }
            else
            {
                AppendToOutput(Properties.Resources.Maintenance_CouldNotStopService);
                AppendToOutput(Properties.Resources.DatabaseMaintainer_MaintenanceFailed);
            }

            // False makes StartDatabaseMaintenanceAsync return at once, skipping both maintenance
            // and the restart.
            return stopped;
        }

        void ReportProgress(MaintenanceProgress progress)
        {
            // Dispatched synchronously, so the output line and the progress increment run in
            // report order on the UI thread.
            dispatcherService.DispatchOnUIThread(() =>
            {
                string progressText = MessageConverter.DatabaseMaintenanceStatusToMessage(progress.MaintenanceProgressStep, progress.Output);
                // Steps that produce no message neither add output nor advance the bar.
                if (string.IsNullOrEmpty(progressText))
                {
                    return;
                }

                AppendToOutput(progressText);
                ProgressValue += 100.0 / numberOfSteps;
            });
        }

        void AppendToOutput(string progressText)
        {
            // Logged immediately on the calling thread, while the UI text is updated later.
            Log.Info("Database maintenance: {0}", progressText);
            // Queued asynchronously to the UI thread; appends run in the order they are queued,
            // each adding one line of the form "timestamp text".
            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                // A null initial text is treated as empty by StringBuilder, so the first line
                // starts a fresh log.
                var sb = new StringBuilder(MaintenanceOutputText);
                sb.AppendFormat(CultureInfo.CurrentCulture, "{0} {1}", DateTime.Now, progressText);
                sb.AppendLine();
                MaintenanceOutputText = sb.ToString();
            });
        }
    }
}
