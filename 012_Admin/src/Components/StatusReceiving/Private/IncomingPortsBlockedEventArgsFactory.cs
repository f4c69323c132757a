/*
 * Builds blocked-ports event args from a status event, but only when the event lists at least one
 * port.
 */
using WindowsClientApi.Admin;

namespace Admin.Components.StatusReceiving.Private
{
    internal class IncomingPortsBlockedEventArgsFactory : IEventArgsFactory<IncomingPortsBlockedStatusEvent, IncomingPortsBlockedEventArgs>
    {
        public bool TryCreateEventArgs(IncomingPortsBlockedStatusEvent statusEvent, out IncomingPortsBlockedEventArgs eventArgs)
        {
            // An empty port array yields false and null args, so IncomingPortsBlocked is never
            // raised with an empty list.
            if (statusEvent.Ports.Length > 0)
            {
                eventArgs = new IncomingPortsBlockedEventArgs(statusEvent.Ports);

                return true;
            }

            eventArgs = null;
            return false;
        }
    }
}
