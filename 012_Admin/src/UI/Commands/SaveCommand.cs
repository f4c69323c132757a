/*
 * Saves server and web service settings through IServiceCommands. On execution it pulls the
 * current values from the two supplier delegates and passes SaveCallback. When a result exists,
 * SaveCallback reports the outcome to the optional executed callback. The command is enabled only
 * when both canExecute and validate return true.
 */
using System;
using System.Windows.Input;
using Admin.Data;
using Admin.Process;

namespace Admin.UI.Commands
{
    class SaveCommand : ICommand
    {
        readonly Func<bool> canExecute;
        readonly Func<ServerSettings> serverSettings;
        readonly Func<WebServiceSettings> webServiceSettings;
        readonly Func<bool> validate;
        readonly Action<bool> executed;
        readonly IServiceCommands serviceCommands;

        public SaveCommand(Func<bool> canExecute, Func<ServerSettings> serverSettings, Func<WebServiceSettings> webServiceSettings, Func<bool> validate, Action<bool> executed, IServiceCommands serviceCommands)
        {
            this.canExecute = canExecute;
            this.serverSettings = serverSettings;
            this.webServiceSettings = webServiceSettings;
            this.validate = validate;
            this.executed = executed;
            this.serviceCommands = serviceCommands;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Short-circuit evaluation means validate is not called at all while canExecute
            // returns false.
            return canExecute() && validate();
        }

        public void Execute(object parameter)
        {
            // Values are read at execution time, not captured at construction, so the latest edits
            // are saved.
            serviceCommands.Save(serverSettings(), webServiceSettings(), SaveCallback);
        }

        void SaveCallback(object source, ServiceProcessEventArgs e)
        {
            // Nothing is reported when the save produced no result, or when no executed callback
            // was supplied.
            if (e.ProcessResult != null && executed != null)
            {
                executed(e.ProcessResult.IsSuccessful);
            }
        }
    }
}
