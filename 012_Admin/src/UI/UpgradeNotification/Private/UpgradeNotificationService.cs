/*
 * Shows and hides one notification window while the server service backs up or upgrades its
 * database, driven by events from the service status. Start subscribes to upgrade-status and
 * service-status events and Stop removes those subscriptions; both handlers hand their work to the
 * UI thread and read the current status only there. An upgrade-status change shows the window
 * unless the service is stopped or the mode is None, then fills the shared view model with either
 * a backup message or upgrade progress. A service-status change to Stopped hides it. The
 * IsShowingNotificationWindow flag makes show and close happen only on an actual change.
 */
using Admin.Components.StatusReceiving;
using Admin.Process;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.UI.UIDispatcher;
using System;
using System.Globalization;
using System.ServiceProcess;

namespace Admin.UI.UpgradeNotification.Private
{
    /// <summary>
    /// This services show upgrade notifications when server is started and database upgrade occurs.
    /// </summary>
    [Axis.Core.DependencyInjection.SingleInstance]
    public class UpgradeNotificationService : IUpgradeNotificationService
    {
        private readonly IServiceStatus serviceStatus;
        private readonly IViewService viewService;
        private readonly INotificationWindowViewModel notificationWindowViewModel;
        private readonly IDispatcherService dispatcherService;
        /// <summary>
        /// Changed only through IsShowingNotificationWindow, so it mirrors whether this service has
        /// the window open.
        /// </summary>
        private bool isShowingNotificationWindow;


        /// <summary>
        /// Creates new instance of <see cref="UpgradeNotificationService"/>
        /// </summary>
        public UpgradeNotificationService(
            IServiceStatus serviceStatus,
            IViewService viewService,
            INotificationWindowViewModel notificationWindowViewModel,
            IDispatcherService dispatcherService)
        {
            this.serviceStatus = serviceStatus;
            this.viewService = viewService;
            this.notificationWindowViewModel = notificationWindowViewModel;
            this.dispatcherService = dispatcherService;
        }

        /// <summary>
        /// Gets or sets whether upgrade notification is visible.
        /// </summary>
        public bool IsShowingNotificationWindow
        {
            get => isShowingNotificationWindow;
            set
            {
                // Skipping equal values prevents a second Show of the same view model and a close
                // request when nothing is shown.
                if (isShowingNotificationWindow == value)
                {
                    return; // No change.
                }

                isShowingNotificationWindow = value;
                if (value)
                {
                    // The same view model instance is reused for every show, so values set earlier
                    // remain until overwritten.
                    viewService.Show<NotificationWindow>(notificationWindowViewModel);
                }
                else
                {
                    // Closing goes through the view model's close command rather than the view
                    // service.
                    notificationWindowViewModel.CloseCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Starts the notification service.
        /// </summary>
        public void Start()
        {
            // Each call adds one more subscription per event, so every Start needs a matching Stop
            // to avoid handlers running twice.
            serviceStatus.UpgradeStatusChanged += OnUpgradeStatusChanged;
            serviceStatus.StatusChanged += OnStatusChanged;
        }

        /// <summary>
        /// Stops the notification service.
        /// </summary>
        public void Stop()
        {
            serviceStatus.UpgradeStatusChanged -= OnUpgradeStatusChanged;
            serviceStatus.StatusChanged -= OnStatusChanged;
        }

        /// <summary>
        /// Sets the progress parameters. Makes the notification visible if not already shown.
        /// </summary>
        /// <param name="upgradingDatabaseName">Current database name.</param>
        /// <param name="progress">Progress (%).</param>
        /// <param name="currentDatabaseVersion">Current database version.</param>
        /// <param name="targetDatabaseVersion">Target database version.</param>
        internal void SetUpgradeProgress(string upgradingDatabaseName, double progress, int currentDatabaseVersion, int targetDatabaseVersion)
        {
            // Example: 42.5 percent becomes 0.425 in the view model, which counts as determinate
            // progress because it is above 0.
            notificationWindowViewModel.Title = GetProgressDialogTitle(upgradingDatabaseName);
            // The progress passed in is percent, while the view model expects [0,1].
            notificationWindowViewModel.Progress = progress / 100;
            notificationWindowViewModel.ProgressText = string.Format(
                CultureInfo.CurrentCulture,
                Admin.Properties.Resources.UpgradeNotification_ProgressTextFormat,
                currentDatabaseVersion,
                targetDatabaseVersion);
        }

        /// <summary>
        /// Shows a message that says database is backup up (doesn't contain a progress bar).
        /// </summary>
        internal void SetBackupMessage()
        {
            notificationWindowViewModel.Title = Properties.Resources.UpgradeNotificationService_BackingUpDatabase;
            // A progress of 0 makes the view model report indeterminate progress, so its progress
            // value text is empty.
            notificationWindowViewModel.Progress = 0;
            notificationWindowViewModel.ProgressText = Properties.Resources.UpgradeNotification_ProgressTextWorking;
        }

        private static string GetProgressDialogTitle(string upgradingDatabaseName) => String.Format(
            CultureInfo.CurrentCulture,
            Properties.Resources.UpgradeNotificationService_UpgradingDatabase,
            upgradingDatabaseName);

        private void OnStatusChanged(object sender, EventArgs e)
        {
            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                // Read inside the dispatched action, so the status checked is the one current when
                // the UI thread runs it.
                var serviceStatus = this.serviceStatus.CurrentStatus;
                if (serviceStatus == ServiceControllerStatus.Stopped)
                {
                    IsShowingNotificationWindow = false;
                }
            });
        }

        private void OnUpgradeStatusChanged(object sender, EventArgs eventArgs)
        {
            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                var upgradeStatus = this.serviceStatus.CurrentUpgradeStatus;
                var serviceStatus = this.serviceStatus.CurrentStatus;

                // Visibility is decided before the content: with a stopped service and mode
                // Upgrading the window is hidden, yet the progress values below are still updated.
                IsShowingNotificationWindow = serviceStatus != ServiceControllerStatus.Stopped
                                            && upgradeStatus.Mode != UpgradeMode.None;

                // Any other mode, including None, leaves the title and progress as they were.
                if (upgradeStatus.Mode == UpgradeMode.BackingUp)
                {
                    SetBackupMessage();
                }
                else if (upgradeStatus.Mode == UpgradeMode.Upgrading)
                {
                    SetUpgradeProgress(upgradeStatus.DatabaseName,
                        upgradeStatus.ProgressPercent,
                        upgradeStatus.CurrentDatabaseVersion,
                        upgradeStatus.UpgradeTargetVersion);
                }
            });
        }
    }
}
