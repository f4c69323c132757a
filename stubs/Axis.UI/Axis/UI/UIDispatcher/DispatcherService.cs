// Stand-in for the maker's Axis.UI library: the dispatcher service over the WPF application's Dispatcher, written from its callers.
using System;
using System.Windows;
using System.Windows.Threading;

namespace Axis.UI.UIDispatcher
{
    public class DispatcherService : IDispatcherService
    {
        private static Dispatcher Dispatcher => Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        public void DispatchOnUIThread(Action action)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(action);
            }
        }

        public void BeginDispatchOnUIThread(Action action)
        {
            Dispatcher.BeginInvoke(action);
        }
    }
}
