// Stand-in for the maker's Axis.UI library: the view service that opens windows for view models, written from its callers.
using System.Windows;

namespace Axis.UI.Mvvm
{
    public interface IViewService
    {
        bool? ShowDialog<T>(Window owner, IViewModelBase viewModel) where T : Window, new();

        bool? ShowDialog<T>(IViewModelBase owner, IViewModelBase viewModel) where T : Window, new();

        void Show<T>(IViewModelBase viewModel) where T : Window, new();

        void Activate(IViewModelBase viewModel);

        MessageBoxResult ShowMessageBox(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);

        MessageBoxResult ShowMessageBox(IViewModelBase owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);

        bool? ShowSaveFileDialog(IViewModelBase owner, SaveFileDialogSettings settings);
    }
}
