// Stand-in for the maker's Axis.UI library: the WPF view service (windows bound to view models, message boxes, save dialog), written from its callers.
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace Axis.UI.Mvvm
{
    public class ViewService : IViewService
    {
        public bool? ShowDialog<T>(Window owner, IViewModelBase viewModel) where T : Window, new()
        {
            var window = CreateWindow<T>(viewModel);
            if (owner != null && owner != window)
            {
                window.Owner = owner;
            }

            return window.ShowDialog();
        }

        public bool? ShowDialog<T>(IViewModelBase owner, IViewModelBase viewModel) where T : Window, new()
        {
            return ShowDialog<T>(FindWindow(owner), viewModel);
        }

        public void Show<T>(IViewModelBase viewModel) where T : Window, new()
        {
            CreateWindow<T>(viewModel).Show();
        }

        public void Activate(IViewModelBase viewModel)
        {
            var window = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == viewModel);
            if (window == null)
            {
                return;
            }

            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            window.Activate();
        }

        public MessageBoxResult ShowMessageBox(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return owner == null
                ? MessageBox.Show(messageBoxText, caption, button, icon)
                : MessageBox.Show(owner, messageBoxText, caption, button, icon);
        }

        public MessageBoxResult ShowMessageBox(IViewModelBase owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return ShowMessageBox(FindWindow(owner), messageBoxText, caption, button, icon);
        }

        public bool? ShowSaveFileDialog(IViewModelBase owner, SaveFileDialogSettings settings)
        {
            var dialog = new SaveFileDialog
            {
                AddExtension = settings.AddExtension,
                Filter = settings.Filter,
                InitialDirectory = settings.InitialDirectory,
                FileName = settings.FileName,
                OverwritePrompt = settings.OverwritePrompt,
                RestoreDirectory = settings.RestoreDirectory,
                Title = settings.Title,
                ValidateNames = settings.ValidateNames
            };

            var window = FindWindow(owner);
            var result = window == null ? dialog.ShowDialog() : dialog.ShowDialog(window);
            settings.FileName = dialog.FileName;
            return result;
        }

        /// <summary>
        /// The window whose DataContext is the view model, or whose content holds an element bound
        /// to it; the main window when none is found.
        /// </summary>
        private static Window FindWindow(IViewModelBase viewModel)
        {
            var application = Application.Current;
            if (application == null)
            {
                return null;
            }

            return application.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == viewModel)
                ?? application.MainWindow;
        }

        private static T CreateWindow<T>(IViewModelBase viewModel) where T : Window, new()
        {
            var window = new T { DataContext = viewModel };
            var windowViewModel = viewModel as WindowViewModelBase;

            window.Loaded += async (sender, e) =>
            {
                viewModel.OnLoaded();
                await viewModel.OnLoadedAsync();
            };

            if (windowViewModel != null)
            {
                System.EventHandler close = (sender, e) => window.Close();
                windowViewModel.CloseRequested += close;
                window.Closed += (sender, e) =>
                {
                    windowViewModel.CloseRequested -= close;
                };
            }

            return window;
        }
    }
}
