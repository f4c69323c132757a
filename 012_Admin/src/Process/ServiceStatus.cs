/*
 * Tracks the product service's state for the UI and turns server status events into events or
 * error dialogs. The constructor reads the initial service status and subscribes to the status
 * receiver's three events before starting it. It then starts a loop that polls the service once
 * per second on the UI thread. CheckStatus raises StatusChanged only when the polled status
 * differs from the last one. Upgrade status updates are published unless they report failed
 * database initialization, which shows an error dialog instead. Blocked incoming ports also show
 * an error dialog, and certificate id changes are stored and forwarded.
 */
using System;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using Admin.Components.StatusReceiving;
using Admin.Data;
using Admin.Properties;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.UIDispatcher;
using CA.Core.ApplicationSettings;
using CA.Core.Properties;

namespace Admin.Process
{
    [SingleInstance]
    public class ServiceStatus : IServiceStatus
    {
        private readonly IServiceCommands serviceCommands;
        private readonly IDispatcherService dispatcherService;
        private readonly IAdminConfiguration adminConfiguration;
        private readonly IProductInformation productInformation;

        public event EventHandler StatusChanged;
        public event EventHandler UpgradeStatusChanged;
        public event EventHandler CertificateIdChanged;

        public ServiceStatus(
            IServiceCommands serviceCommands,
            IServerStatusEventReceiverService serverStatusEventReceiverService,
            IDispatcherService dispatcherService,
            IAdminConfiguration adminConfiguration,
            IProductInformation productInformation)
        {
            Parameter.RequiresNotNull(serviceCommands, "serviceCommands");
            Parameter.RequiresNotNull(serverStatusEventReceiverService, "serverStatusEventReceiverService");
            Parameter.RequiresNotNull(dispatcherService, "dispatcherService");
            Parameter.RequiresNotNull(adminConfiguration, "adminConfiguration");

            this.serviceCommands = serviceCommands;
            this.dispatcherService = dispatcherService;
            this.adminConfiguration = adminConfiguration;
            this.productInformation = productInformation;

            // Seeded before polling starts, so the first tick raises StatusChanged only if the
            // status has changed since construction.
            CurrentStatus = this.serviceCommands.GetServiceStatus();

            CurrentUpgradeStatus = new UpgradeStatus();

            serverStatusEventReceiverService.UpgradeStatusChanged += OnUpgradeStatusChanged;
            serverStatusEventReceiverService.IncomingPortsBlocked += OnIncomingPortsBlocked;
            serverStatusEventReceiverService.CertificateIdChanged += OnCertificateIdChanged;
            // Handlers are attached before StartReceiving so that no early event is lost.
            serverStatusEventReceiverService.StartReceiving();

            StartUpdatingUIAsync().FailOnFaulted();

            // Runs after the polling loop is started; a certificate event that arrived during
            // construction would be overwritten here.
            CertificateId = null;
        }

        public ServiceControllerStatus CurrentStatus { get; private set; }

        public UpgradeStatus CurrentUpgradeStatus { get; private set; }

        public string CertificateId { get; set; }

        private async Task StartUpdatingUIAsync()
        {
            // Never exits; it polls for the lifetime of the process, dispatching each check to the
            // UI thread so that StatusChanged handlers run there.
            while (true)
            {
                this.dispatcherService.DispatchOnUIThread(CheckStatus);

                await Task.Delay(TimeSpan.FromSeconds(1));
            }
        }

        private void CheckStatus()
        {
            var status = serviceCommands.GetServiceStatus();

            if (status == CurrentStatus)
            {
                return;
            }

            Log.Debug("StatusChanged - {0}", status);

            CurrentStatus = status;

            // Raised only on a transition, for example Stopped to Running, not on every one-second
            // tick.
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnUpgradeStatusChanged(object sender, UpgradeStatusEventArgs e)
        {
            var initializationHandled = CheckForFailedInitialization(e.UpgradeStatus.Mode);

            // A failed initialization has already been reported to the user; CurrentUpgradeStatus
            // keeps its previous value and UpgradeStatusChanged is not raised.
            if (initializationHandled)
            {
                return;
            }

            CurrentUpgradeStatus = e.UpgradeStatus;
            UpgradeStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool CheckForFailedInitialization(UpgradeMode mode)
        {
            if (mode == UpgradeMode.DatabaseInitializationFailed)
            {
                var serverProductName = GetServerProductName();
                // The resource text is formatted with the server product name, for example a
                // display name "X" gives "X Server".
                var errorText = Resources.Unsupported_OnDisk_File.FormatUI(serverProductName);
                ShowErrorDialogToUser(errorText);
                return true;
            }

            return false;
        }

        private void ShowErrorDialogToUser(string text)
        {
            // MessageBox.Show blocks the calling thread until the user dismisses the dialog.
            MessageBox.Show(
                text,
                adminConfiguration.ApplicationTitle,
                MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private string GetServerProductName()
        {
            return this.productInformation.ProductDisplayName + " Server";
        }

        private string GetServiceControlProductName()
        {
            return this.productInformation.ProductDisplayName + " Service Control";
        }

        private void OnIncomingPortsBlocked(object sender, IncomingPortsBlockedEventArgs e)
        {
            var serverProductName = GetServerProductName();
            var serviceControlProductName = GetServiceControlProductName();
            // Ports are joined in the order received, for example 80 and 443 become "80, 443".
            var portString = string.Join(", ", e.Ports);
            var errorText = Resources.ServerStatusEvent_IncomingPortsBlocked.FormatUI(serverProductName, portString, serviceControlProductName);
            ShowErrorDialogToUser(errorText);
        }

        private void OnCertificateIdChanged(object sender, CertificateIdEventArgs e)
        {
            // Stored before the event is raised so that handlers reading CertificateId see the new
            // value; the original event args are forwarded.
            this.CertificateId = e.CertificateId;
            CertificateIdChanged?.Invoke(this, e);
        }
    }
}
