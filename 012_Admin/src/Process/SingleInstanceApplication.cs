using System.Reflection;
using System.Windows;
using Admin.Properties;
using Axis.Core.Logging;
using VB = Microsoft.VisualBasic;

namespace Admin.Process
{
    /// <summary>
    /// Handles startup of a WPF application and ensures that only one instance of the application is running at a time.
    /// </summary>
    public class SingleInstanceApplication : VB.ApplicationServices.WindowsFormsApplicationBase
    {
        public SingleInstanceApplication(VB.ApplicationServices.AuthenticationMode mode)
            : base(mode)
        {
            InitializeAppProperties();
        }

        public SingleInstanceApplication()
        {
            InitializeAppProperties();
        }

        /// <summary>
        /// The application that is activated when a further instance is started.
        /// </summary>
        public IActivateApplication App { get; set; }

        /// <summary>
        /// Initialises all application properties.
        /// 
        /// Derived types may overload this method to implement their own policies.
        /// </summary>
        protected virtual void InitializeAppProperties()
        {
            // With single instance on, a second launch is handed to this copy through
            // OnStartupNextInstance instead of running on its own.
            this.IsSingleInstance = true;
            this.EnableVisualStyles = true;
        }

        /// <summary>
        /// Left empty so the base class does not run its Windows Forms main form and message loop.
        /// The WPF application drives the UI instead.
        /// </summary>
        protected override void OnRun()
        {
        }

        /// <summary>
        /// Deals with the startup of a further instance by activating the running application.
        /// </summary>
        protected override void OnStartupNextInstance(VB.ApplicationServices.StartupNextInstanceEventArgs eventArgs)
        {
            // The base raises the StartupNextInstance event before the running application is
            // activated.
            base.OnStartupNextInstance(eventArgs);
            try
            {
                // App must be set before another copy launches. Only TargetInvocationException is
                // caught and shown to the user.
                App.Activate();
            }
            catch (TargetInvocationException ex)
            {
                Axis.Core.Logging.Log.Warn(ex);
                MessageBox.Show(
                    Resources.SingleInstanceApplication_ErrorMessage,
                    Resources.SingleInstanceApplication_ErrorTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
    }
}
