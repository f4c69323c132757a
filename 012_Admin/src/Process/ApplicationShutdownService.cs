/*
 * Lets another process close this WPF application by setting a named event. Start creates a
 * manual-reset named wait handle that authenticated users may open, then registers a one-time
 * thread-pool wait on it with no timeout. When the event is set, OnShutdownRequested runs on a
 * pool thread and passes the shutdown to the application's dispatcher.
 */
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;

using Axis.Core.Logging;

using System;
using System.Threading;

namespace Admin.Process
{
    public class ApplicationShutdownService : IApplicationShutdownService
    {
        private readonly string eventName;

        public ApplicationShutdownService(string eventName)
        {
            this.eventName = eventName;
        }

        public void Start()
        {
            bool isNew;

            ThreadPool.RegisterWaitForSingleObject(
                new EventWaitHandle(false, EventResetMode.ManualReset, eventName, out isNew, CreateEventSecurityObject()),
                OnShutdownRequested,
                null,
                Timeout.Infinite,
                true);
        }

        private static EventWaitHandleSecurity CreateEventSecurityObject()
        {
            // Resolves the authenticated-users well-known SID to its account name and grants that
            // group full control over the event.
            var everyoneRule = new EventWaitHandleAccessRule(
                new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null).Translate(typeof (NTAccount)).ToString(),
                EventWaitHandleRights.FullControl,
                AccessControlType.Allow);

            var security = new EventWaitHandleSecurity();
            security.AddAccessRule(everyoneRule);
            return security;
        }

        private static void OnShutdownRequested(object state, bool timedout)
        {
            // Shutdown must run on the dispatcher thread, and a pool callback usually is not on
            // it, so in that case the call is queued there with BeginInvoke.
            if (Application.Current.Dispatcher.CheckAccess())
            {
                Log.Info("Application shutdown requested via WaitEventHandle");
                Application.Current.Shutdown();
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke((Action) (() =>
                {
                    Log.Info("Application shutdown requested via WaitEventHandle");
                    Application.Current.Shutdown();
                }));
            }
        }
    }
}
