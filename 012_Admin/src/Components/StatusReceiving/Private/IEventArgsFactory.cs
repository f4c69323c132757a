/*
 * Turns a received status event into event args, or reports false when no event should be raised.
 */
using System;

namespace Admin.Components.StatusReceiving.Private
{
    internal interface IEventArgsFactory<in TStatusEvent, TOutEventArgs> where TOutEventArgs : EventArgs
    {
        bool TryCreateEventArgs(TStatusEvent statusEvent, out TOutEventArgs eventArgs);
    }
}
