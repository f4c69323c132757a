/*
 * Carries one UpgradeStatus to UpgradeStatusChanged handlers; the same instance is passed on.
 */
using System;

namespace Admin.Components.StatusReceiving
{
    public class UpgradeStatusEventArgs : EventArgs
    {
        public UpgradeStatusEventArgs(UpgradeStatus upgradeStatus)
        {
            this.UpgradeStatus = upgradeStatus;
        }

        public UpgradeStatus UpgradeStatus { get; }
    }
}
