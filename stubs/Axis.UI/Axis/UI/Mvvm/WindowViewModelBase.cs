// Stand-in for the maker's Axis.UI library: the view-model base of a window shown by the view service, written from its callers.
using System;
using System.Windows.Input;

namespace Axis.UI.Mvvm
{
    public class WindowViewModelBase : ViewModelBase
    {
        public WindowViewModelBase()
        {
            CloseCommand = new RelayCommand(() => CloseRequested?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Closes the window the view service shows for this view model.
        /// </summary>
        public ICommand CloseCommand { get; }

        internal event EventHandler CloseRequested;
    }
}
