/*
 * Restarts the managed service through IServiceCommands and tells the user when the restart fails.
 * CanExecute is true only while the service status is Running. CanExecuteChanged attaches handlers
 * both to CommandManager's requery and to the status object's StatusChanged event, so bound
 * buttons update as soon as the service state changes. The restart finishes asynchronously in
 * RestartServiceCallback, which shows any error on the UI thread.
 */
using System.ServiceProcess;
using System.Windows;
using System.Windows.Input;
using Admin.Data;
using Admin.Process;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.UI.UIDispatcher;

namespace Admin.UI.Commands
{
    public class RestartServiceCommand : ICommand
    {
        readonly IServiceCommands serviceCommands;
        readonly IServiceStatus serviceStatus;
        readonly IAdminConfiguration adminConfiguration;
        readonly IDispatcherService dispatcherService;
        readonly IViewService viewService;

        public RestartServiceCommand(IServiceCommands serviceCommands, IServiceStatus serviceStatus, IAdminConfiguration adminConfiguration
            , IDispatcherService dispatcherService, IViewService viewService)
        {
            this.serviceCommands = serviceCommands;
            this.serviceStatus = serviceStatus;
            this.adminConfiguration = adminConfiguration;
            this.dispatcherService = dispatcherService;
            this.viewService = viewService;
        }

        public event System.EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
                // The same handler is attached to both sources, and remove detaches it from both,
                // so the two lists stay in step.
                serviceStatus.StatusChanged += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                serviceStatus.StatusChanged -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            return serviceStatus.CurrentStatus == ServiceControllerStatus.Running;
        }

        public void Execute(object parameter)
        {
            Log.Info("ControlEvent - Restart server");

            serviceCommands.Restart(RestartServiceCallback);
        }

        internal void RestartServiceCallback(object sender, ServiceProcessEventArgs e)
        {
            // A missing ProcessResult is treated the same as an unsuccessful one.
            if (e.ProcessResult == null || e.ProcessResult.IsSuccessful == false)
            {
                // Dispatched because the message box is parented to the application's main window,
                // which belongs to the UI thread.
                dispatcherService.DispatchOnUIThread(() => viewService.ShowMessageBox(Application.Current.MainWindow
                    , Properties.Resources.Restart_Error
                    , adminConfiguration.ApplicationTitle
                    , MessageBoxButton.OK
                    , MessageBoxImage.Error));
            }
        }
    }
}
