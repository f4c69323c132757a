// Stand-in for the maker's Axis.UI library: the UI-thread dispatcher service, written from its callers.
using System;

namespace Axis.UI.UIDispatcher
{
    public interface IDispatcherService
    {
        /// <summary>
        /// Runs the action on the UI thread and returns when it has run.
        /// </summary>
        void DispatchOnUIThread(Action action);

        /// <summary>
        /// Queues the action on the UI thread and returns at once.
        /// </summary>
        void BeginDispatchOnUIThread(Action action);
    }
}
