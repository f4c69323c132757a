/*
 * Opens the service-control dialog as a window of type T and brings it to the front. The view
 * model is created lazily on the first execution and then reused. The window is shown only while
 * that view model reports it is not loaded, and it is activated on every execution. The command is
 * always enabled.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;

namespace Admin.UI.Commands
{
    class OpenServiceControlCommand<T> : ICommand where T : Window, new()
    {
        readonly Func<IServiceControlDialogViewModel> createDialogViewModel;
        readonly IViewService viewService;
        /// <summary>
        /// Cached for the lifetime of the command, so repeated executions reuse the same dialog
        /// state.
        /// </summary>
        IServiceControlDialogViewModel serviceControlDialogViewModel;

        public OpenServiceControlCommand(Func<IServiceControlDialogViewModel> createDialogViewModel, IViewService viewService)
        {
            Parameter.RequiresNotNull(createDialogViewModel);

            this.createDialogViewModel = createDialogViewModel;
            this.viewService = viewService;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (serviceControlDialogViewModel == null)
            {
                serviceControlDialogViewModel = createDialogViewModel();
            }

            // A window that was closed reports not loaded and is shown again with the same view
            // model; an open one is only activated.
            if (serviceControlDialogViewModel.IsLoaded == false)
            {
                viewService.Show<T>(serviceControlDialogViewModel);
            }
            viewService.Activate(serviceControlDialogViewModel);
        }
    }
}
