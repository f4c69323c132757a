/*
 * Status used while the service stops or pauses: its text serves as both balloon tip and tooltip,
 * with a single icon. Start, stop and restart are all disabled.
 */
using System.Drawing;

namespace Admin.UI.Status
{
    internal class StopPendingStatus : IconStatus
    {
        public StopPendingStatus(string text, Icon icon)
            : base(icon)
        {
            this.BalloonTip = text;
            this.IsStartServiceEnabled = false;
            this.IsStopServiceEnabled = false;
            this.IsRestartServiceEnabled = false;
            this.ToolTip = text;
        }
    }
}
