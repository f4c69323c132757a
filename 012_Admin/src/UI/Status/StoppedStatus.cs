/*
 * Status for a stopped or paused service: its text serves as both balloon tip and tooltip, with a
 * single icon. Only starting the service is allowed.
 */
using System.Drawing;

namespace Admin.UI.Status
{
    internal class StoppedStatus : IconStatus
    {
        public StoppedStatus(string text, Icon icon)
            : base(icon)
        {
            this.BalloonTip = text;
            this.IsStartServiceEnabled = true;
            this.IsStopServiceEnabled = false;
            this.IsRestartServiceEnabled = false;
            this.ToolTip = text;
        }
    }
}
