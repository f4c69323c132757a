/*
 * Always-enabled command that logs the action and launches the system report tool named by the
 * tools provider through ServiceProcess.
 */
using System;
using System.Windows.Input;
using Admin.Process;
using Admin.UI.Tools;
using Axis.Core.Logging;

namespace Admin.UI.Commands
{
    public class OpenSystemReportToolCommand : ICommand
    {
        readonly IToolsProvider toolsProvider;

        public OpenSystemReportToolCommand(IToolsProvider toolsProvider)
        {
            this.toolsProvider = toolsProvider;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            Log.Info("ControlEvent - Start system report tool");

            // No arguments are passed and the completion callback does nothing, so the tool's
            // outcome is never observed.
            ServiceProcess.Start(toolsProvider.SystemReportToolName, String.Empty, (s, e) => { });
        }
    }
}
