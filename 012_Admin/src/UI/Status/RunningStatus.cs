/*
 * Status for a running service: its text serves as both balloon tip and tooltip, with a single
 * icon. Stop and restart are allowed; start is not.
 */
using System.Drawing;

namespace Admin.UI.Status
{
    internal class RunningStatus : IconStatus
    {
        public RunningStatus(string text, Icon icon)
            : base(icon)
        {
            this.BalloonTip = text;
            this.IsStartServiceEnabled = false;
            this.IsStopServiceEnabled = true;
            this.IsRestartServiceEnabled = true;
            this.ToolTip = text;
        }
    }
}
