/*
 * Carries blocked incoming port numbers to handlers. ToList copies the sequence at construction,
 * so later changes to the source are not seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Admin.Components.StatusReceiving
{
    public class IncomingPortsBlockedEventArgs : EventArgs
    {
        public IncomingPortsBlockedEventArgs(IEnumerable<int> ports)
        {
            this.Ports = ports.ToList();
        }

        public IReadOnlyCollection<int> Ports { get; }
    }
}
