/*
 * Holds the window position, window state, selected tab index and startup command to apply when
 * the application starts. All values are fixed at construction except the startup option.
 * SetStartCommandHandled resets the startup option to Normal once the requested command has been
 * carried out.
 */
using System.Windows;

namespace Admin.Process
{
    /// <summary>
    /// Storage class for the start up options
    /// </summary>
    public class StartupConfiguration
    {
        public StartupConfiguration(int left, int top, WindowState windowState, int tabIndex, StartupOption startupOptions)
        {
            Left = left; 
            Top = top;
            WindowState = windowState;
            TabIndex = tabIndex;
            StartupOption = startupOptions;
        }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public WindowState WindowState { get; private set; }

        public int TabIndex { get; private set; }

        public StartupOption StartupOption { get; private set; }

        public void SetStartCommandHandled()
        {
            // Resetting to Normal keeps the start command from being acted on a second time.
            this.StartupOption = StartupOption.Normal;
        }
    }
}
