/*
 * Turns service status and upgrade status events into one StatusText and exposes start, stop and
 * restart commands. Each command is built by an injected factory that receives this view model.
 * UpdateUpgradeStatus gives the backup and upgrade texts priority and falls back to UpdateStatus
 * otherwise. HandleStatusChanged calls UpdateStatus directly, so a service status change sets the
 * service text whatever the upgrade mode. It also asks WPF to re-evaluate every command's
 * CanExecute.
 */
using Admin.Components.StatusReceiving;
using Admin.Process;
using Admin.Properties;
using Admin.UI.Commands;
using Axis.UI.Mvvm;
using System;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Admin.UI.Status
{
    public class StatusControlViewModel : ViewModelBase, IStatusControlViewModel
    {
        private readonly IServiceStatus serviceStatus;
        private readonly Func<IViewModelBase, StartServiceCommand> startServiceCommandProvider;
        private readonly Func<IViewModelBase, StopServiceCommand> stopServiceCommandProvider;
        private readonly Func<IViewModelBase, RestartServiceCommand> restartServiceCommandProvider;

        public StatusControlViewModel(IServiceStatus serviceStatus, Func<IViewModelBase, StartServiceCommand> startServiceCommandProvider, Func<IViewModelBase, StopServiceCommand> stopServiceCommandProvider, Func<IViewModelBase, RestartServiceCommand> restartServiceCommandProvider)
        {
            this.serviceStatus = serviceStatus;
            this.startServiceCommandProvider = startServiceCommandProvider;
            this.stopServiceCommandProvider = stopServiceCommandProvider;
            this.restartServiceCommandProvider = restartServiceCommandProvider;

            // The handlers are attached before the first update, and both are wired for the whole
            // life of the serviceStatus source.
            this.serviceStatus.StatusChanged += this.HandleStatusChanged;
            this.serviceStatus.UpgradeStatusChanged += this.HandleUpgradeStatusChanged;

            this.CreateCommands();
            // The startup text comes from UpdateUpgradeStatus, which falls through to
            // UpdateStatus, so both the upgrade state and the service state are covered.
            this.UpdateUpgradeStatus();
        }

        #region Commands
        public ICommand StartServiceCommand { get; private set; }
        public ICommand StopServiceCommand { get; private set; }
        public ICommand RestartServiceCommand { get; private set; }
        #endregion

        #region StatusText Property
        public string StatusText
        {
            get { return Property(() => this.StatusText); }
            set { Property(() => this.StatusText, value); }
        }
        #endregion

        /// <summary>
        /// Static so the view can bind the button captions without an instance. These use the same
        /// resources that StatusControl assigns to its shield buttons.
        /// </summary>
        public static string StopString => Resources.StatusControl_Stop;

        public static string StartString => Resources.StatusControl_Start;

        public static string RestartString => Resources.StatusControl_Restart;

        internal void UpdateUpgradeStatus()
        {
            var upgradeStatus = this.serviceStatus.CurrentUpgradeStatus;
            switch (upgradeStatus.Mode)
            {
                case UpgradeMode.BackingUp:
                    this.StatusText = Resources.NotifyIcon_ToolTip_DatabaseBackup;
                    break;
                case UpgradeMode.Upgrading:
                    // Passes the current database version and then the target version as the
                    // format arguments of Status_Upgrade.
                    this.StatusText = string.Format(Resources.Status_Upgrade, upgradeStatus.CurrentDatabaseVersion, upgradeStatus.UpgradeTargetVersion);
                    break;
                default:
                    // Any mode other than backing up or upgrading shows the plain service status.
                    this.UpdateStatus();
                    break;
            }
        }

        internal void UpdateStatus()
        {
            // A status value outside the seven cases below leaves StatusText unchanged.
            switch (this.serviceStatus.CurrentStatus)
            {
                case System.ServiceProcess.ServiceControllerStatus.ContinuePending:
                    this.StatusText = Resources.Status_ContinuePending;
                    break;
                case System.ServiceProcess.ServiceControllerStatus.PausePending:
                    this.StatusText = Resources.Status_PausePending;
                    break;
                case System.ServiceProcess.ServiceControllerStatus.Paused:
                    this.StatusText = Resources.Status_Paused;
                    break;
                case System.ServiceProcess.ServiceControllerStatus.Running:
                    this.StatusText = Resources.Status_Running;
                    break;
                case System.ServiceProcess.ServiceControllerStatus.StartPending:
                    this.StatusText = Resources.Status_StartPending;
                    break;
                case System.ServiceProcess.ServiceControllerStatus.StopPending:
                    this.StatusText = Resources.Status_StopPending;
                    break;
                case System.ServiceProcess.ServiceControllerStatus.Stopped:
                    this.StatusText = Resources.Status_Stopped;
                    break;
            }
        }
        
        private void CreateCommands()
        {
            // Each factory receives this view model as the IViewModelBase its command is built
            // for.
            this.StartServiceCommand = this.startServiceCommandProvider(this);
            this.StopServiceCommand = this.stopServiceCommandProvider(this);
            this.RestartServiceCommand = this.restartServiceCommandProvider(this);
        }

        private void HandleStatusChanged(object sender, EventArgs e)
        {
            this.UpdateStatus();

            // Makes WPF re-query CanExecute, so the command buttons reflect the new service
            // status. Upgrade status changes do not trigger this.
            CommandManager.InvalidateRequerySuggested();
        }

        private void HandleUpgradeStatusChanged(object sender, EventArgs e)
        {
            this.UpdateUpgradeStatus();
        }
    }
}
