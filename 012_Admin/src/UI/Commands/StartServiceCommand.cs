/*
 * WPF command that asks the service layer to start the service and is enabled only while the
 * service is reported stopped. Execute passes a callback to IServiceCommands.Start. When that
 * callback reports failure, an error message box is shown over the main window. Enablement is
 * re-evaluated both on the CommandManager's general requery and whenever the service status
 * changes.
 */
using System.Windows;

using Admin.Data;
using Admin.Process;
using Admin.Properties;

using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Axis.UI.UIDispatcher;

using System;
using System.ServiceProcess;
using System.Windows.Input;

namespace Admin.UI.Commands
{
    public class StartServiceCommand : ICommand
    {
        private readonly IServiceCommands serviceCommands;
        private readonly IServiceStatus serviceStatus;
        private readonly IAdminConfiguration adminConfiguration;
        private readonly IDispatcherService dispatcherService;
        private readonly IViewService viewService;

        public StartServiceCommand(IServiceCommands serviceCommands,
            IServiceStatus serviceStatus,
            IAdminConfiguration adminConfiguration,
            IDispatcherService dispatcherService,
            IViewService viewService)
        {
            this.serviceCommands = serviceCommands;
            this.serviceStatus = serviceStatus;
            this.adminConfiguration = adminConfiguration;
            this.dispatcherService = dispatcherService;
            this.viewService = viewService;
        }

        #region ICommand Members

        /// <summary>
        /// Each handler is attached to both sources, and removal detaches it from both, so the two
        /// handler lists stay in step.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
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
            // Any other status, including the pending states, disables the command.
            return this.serviceStatus.CurrentStatus == ServiceControllerStatus.Stopped;
        }

        public void Execute(object parameter)
        {
            Log.Info("ControlEvent - Start server");
            serviceCommands.Start(StartServiceCallback);
        }

        #endregion

        private void StartServiceCallback(object sender, ServiceProcessEventArgs e)
        {
            // A null result counts as failure, and success shows nothing. The box is raised
            // through the dispatcher service so that it runs on the UI thread, whichever thread
            // invokes the callback.
            if (e.ProcessResult == null || !e.ProcessResult.IsSuccessful)
            {
                dispatcherService.DispatchOnUIThread(() => viewService.ShowMessageBox(
                    Application.Current.MainWindow,
                    Resources.Start_Error,
                    adminConfiguration.ApplicationTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error));
            }
        }
    }
}
