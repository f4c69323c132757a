/*
 * Status shown during a database backup or upgrade. It uses an animated icon set, disables every
 * service action and leaves BalloonTip unset.
 */
using Admin.Components.StatusReceiving;
using Admin.Properties;
using System.Drawing;
using System.Windows;

namespace Admin.UI.Status
{
    internal class UpgradingStatus : IconStatus
    {
        private readonly UpgradeStatus upgradeStatus;

        public UpgradingStatus(UpgradeStatus upgradeStatus, Icon[] icons, System.TimeSpan animationInterval)
            : base(icons, animationInterval)
        {
            this.upgradeStatus = upgradeStatus;
            this.IsStartServiceEnabled = false;
            this.IsStopServiceEnabled = false;
            this.IsRestartServiceEnabled = false;
        }

        /// <summary>
        /// This hides the base ToolTip rather than overriding it. Code that reads ToolTip through
        /// an IconStatus reference gets the base value, which is never set here and so stays null.
        /// </summary>
        public new string ToolTip
        {
            get
            {
                // Any mode other than backing up or upgrading yields an empty tooltip.
                var toolTip = string.Empty;
                switch (this.upgradeStatus.Mode)
                {
                    case UpgradeMode.BackingUp:
                        toolTip = Resources.NotifyIcon_ToolTip_DatabaseBackup;
                        break;
                    case UpgradeMode.Upgrading:
                        toolTip = Resources.NotifyIcon_ToolTip_Upgrading;
                        break;
                }
                return toolTip;
            }
        }
    }
}
