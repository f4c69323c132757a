/*
 * Resets the settings screen to its defaults. On execution it builds a new ServerSettings from
 * values read once from the settings service. It builds a WebServiceSettings only when the
 * configuration supports the developer API, and hands both to the setValues callback. Enablement
 * comes from the supplied predicate and is re-queried whenever WPF's CommandManager suggests it.
 */
using System;
using System.Windows.Input;
using Admin.Data;
using Axis.Core.Contracts;
using Axis.Net;
using CA.Core.ApplicationSettings;

namespace Admin.UI.Commands
{
    public class DefaultValuesCommand : ICommand
    {
        /// <summary>
        /// Static, so the defaults source is resolved once, when the type is first used, and all
        /// instances share it.
        /// </summary>
        static readonly IServerDefaultValues ServerDefaultValues = SettingsService.Get<IServerDefaultValues>();

        readonly Func<bool> canExecute;
        readonly Action<ServerSettings, WebServiceSettings> setValues;
        readonly IAdminConfiguration adminConfiguration;

        public DefaultValuesCommand(Func<bool> canExecute, Action<ServerSettings, WebServiceSettings> setValues, IAdminConfiguration adminConfiguration)
        {
            // Both delegates are invoked unconditionally later (CanExecute and Execute), so they
            // must be non-null.
            Parameter.RequiresNotNull(canExecute);
            Parameter.RequiresNotNull(setValues);

            this.canExecute = canExecute;
            this.setValues = setValues;
            this.adminConfiguration = adminConfiguration;
        }

        /// <summary>
        /// Forwarding to CommandManager.RequerySuggested makes bound controls re-evaluate
        /// CanExecute on WPF's global requery, such as after input or focus changes, rather than on
        /// an explicit notification.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// A new object is built on every read, so a receiver can change the returned settings
        /// without altering what the next reset produces.
        /// </summary>
        static ServerSettings DefaultServerSettings
        {
            get
            {
                return new ServerSettings
                {
                    Telemetry = ServerDefaultValues.DefaultTelemetry,
                    BackupCount = ServerDefaultValues.DefaultBackupCount,
                    BackupDir = ServerDefaultValues.DefaultDatabaseBackupDir,
                    Proxy = ServerDefaultValues.DefaultProxyHost,
                    ProxyBypass = ServerDefaultValues.DefaultProxyBypass,
                    ProxyExceptions = ServerDefaultValues.DefaultProxyExceptions,
                    ProxyPort = ServerDefaultValues.DefaultProxyPort,
                    ProxyType = (ProxyType)ServerDefaultValues.DefaultProxyType,
                    ServerFriendlyName = ServerDefaultValues.DefaultFriendlyName,
                    ServerPort = ServerDefaultValues.DefaultRemotingBasePort
                };
            }
        }

        WebServiceSettings DefaultWebServerSettings
        {
            get
            {
                // When the developer API is not supported, setValues receives null for the web
                // service settings.
                return adminConfiguration.IsSupportingDeveloperApi ? new WebServiceSettings
                {
                    UseMetadataExchange = ServerDefaultValues.DefaultUseMetadataExchange,
                    UseSsl = ServerDefaultValues.DefaultUseSsl,
                    UseWebServices = ServerDefaultValues.DefaultUseWebServices,
                    WebServicePort = ServerDefaultValues.DefaultWebServicePort
                } : null;
            }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute();
        }

        public void Execute(object parameter)
        {
            // The command parameter is ignored; both defaults are rebuilt on each execution.
            setValues(DefaultServerSettings, DefaultWebServerSettings);
        }
    }
}
