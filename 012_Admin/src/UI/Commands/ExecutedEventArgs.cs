/*
 * Event data carrying a nullable success flag, so handlers can tell true, false and no value
 * apart.
 */
using System;

namespace Admin.UI.Commands
{
    internal class ExecutedEventArgs : EventArgs
    {
        internal ExecutedEventArgs(bool? successful)
        {
            WasSuccessful = successful;
        }

        internal bool? WasSuccessful { get; private set; }
    }
}
