/*
 * IconStatus describes one tray status: its icons, the animation interval, the balloon tip and
 * tooltip, and which service actions are enabled. Subclasses set these in their constructors.
 * StatusService reads its icons and texts once from an IStatusResourceProvider. GetStatus then
 * maps each ServiceControllerStatus to a new IconStatus: running, start pending, stop pending or
 * stopped. Paused states are grouped with their pending or stopped neighbours. Any unknown value
 * is logged and treated as stopped. The parameterless constructor leaves every icon and text field
 * null.
 */
using Axis.Core;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using System.Drawing;
using System.ServiceProcess;

namespace Admin.UI.Status
{

    public abstract class IconStatus
    {
        protected IconStatus(Icon icon)
        {
            // With a single icon, IconAnimationInterval keeps its default of TimeSpan.Zero.
            this.Icons = new[] { icon };
        }

        protected IconStatus(Icon[] icons, System.TimeSpan animationInterval)
        {
            // The array is stored as given and not copied.
            this.Icons = icons;
            this.IconAnimationInterval = animationInterval;
        }

        public string BalloonTip { get; protected set; }

        public Icon[] Icons { get; protected set; }

        public bool IsStartServiceEnabled { get; protected set; }

        public bool IsStopServiceEnabled { get; protected set; }

        public bool IsRestartServiceEnabled { get; protected set; }

        public string ToolTip { get; protected set; }

        public System.TimeSpan IconAnimationInterval { get; protected set; }
    }

    [SingleInstance]
    public class StatusService
    {
        private readonly Icon runningIcon;
        private readonly Icon startPendingIcon;
        private readonly Icon stoppedIcon;
        private readonly Icon serviceIcon;
        private readonly Icon[] maintenanceIcons;
        private readonly string runningText;
        private readonly string startPendingText;
        private readonly string stoppingText;
        private readonly string stoppedText;

        /// <summary>
        /// Every field stays null when this constructor is used, so statuses from GetStatus would
        /// carry null icons and texts.
        /// </summary>
        public StatusService()
        {
        }

        public StatusService(IStatusResourceProvider statusResourceProvider)
        {
            this.runningIcon = statusResourceProvider.ServiceRunningIcon;
            this.startPendingIcon = statusResourceProvider.ServiceStartPendingIcon;
            this.stoppedIcon = statusResourceProvider.ServiceStoppedIcon;
            this.serviceIcon = statusResourceProvider.ServiceIcon;
            this.maintenanceIcons = statusResourceProvider.ServiceMaintenanceIcons;
            this.runningText = statusResourceProvider.RunningText;
            this.startPendingText = statusResourceProvider.StartingText;
            this.stoppingText = statusResourceProvider.StoppingText;
            this.stoppedText = statusResourceProvider.StoppedText;
        }

        public Icon StartPendingIcon
        {
            get { return this.startPendingIcon; }
        }

        public Icon StoppedIcon
        {
            get { return this.stoppedIcon; }
        }

        public Icon ServiceIcon
        {
            get { return this.serviceIcon; }
        }

        public Icon[] ServiceMaintenanceIcons
        {
            get { return this.maintenanceIcons; }
        }

        internal IconStatus GetStatus(ServiceControllerStatus serviceControllerStatus)
        {
            switch (serviceControllerStatus)
            {
                case ServiceControllerStatus.Running:
                    return new RunningStatus(this.runningText, this.runningIcon);
                case ServiceControllerStatus.StartPending:
                // A service resuming from pause is shown the same way as one starting.
                case ServiceControllerStatus.ContinuePending:
                    return new StartPendingStatus(this.startPendingText, this.startPendingIcon);
                case ServiceControllerStatus.StopPending:
                case ServiceControllerStatus.PausePending:
                    // There is no separate stopping icon, so pausing and stopping both show the
                    // stopped icon with the stopping text.
                    return new StopPendingStatus(this.stoppingText, this.stoppedIcon);
                case ServiceControllerStatus.Stopped:
                // A paused service is shown as stopped, so only start is enabled.
                case ServiceControllerStatus.Paused:
                    return new StoppedStatus(this.stoppedText, this.stoppedIcon);
                default:
                    // This is reached for any value outside the seven named statuses. It logs the
                    // problem and falls back to the stopped status.
                    Log.Error("Current service status could not be found. Default is setting status icon to Stopped.");
                    return new StoppedStatus(this.stoppedText, this.stoppedIcon);
            }
        }
    }
}
