using System.Globalization;
using System.Windows;
using System.Windows.Input;
using Admin.Configuration;
using Admin.Data;
using Admin.Process;
using Admin.Properties;
using Admin.UI.Commands;
using Admin.UI.Database;
using Admin.UI.Developer;
using Admin.UI.General;
using Admin.UI.Status;
using Admin.UI.Tools;
using Axis.Net;
using Axis.UI.Mvvm;
using Axis.UI.UIDispatcher;

namespace Admin
{
    /// <summary>
    /// Holds the tabs' view models: fills them from the stored settings when the window loads,
    /// saves them through the console helper, and resets them to the defaults.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        private readonly IServerConfiguration serverConfiguration;
        private readonly IAdminConfiguration adminConfiguration;
        private readonly IViewService viewService;
        private readonly IDispatcherService dispatcherService;

        public MainWindowViewModel(
            IStatusControlViewModel status,
            IGeneralControlViewModel general,
            IDeveloperControlViewModel developer,
            IDatabaseControlViewModel database,
            IToolsControlViewModel tools,
            IServerConfiguration serverConfiguration,
            IAdminConfiguration adminConfiguration,
            IServiceCommands serviceCommands,
            IViewService viewService,
            IDispatcherService dispatcherService)
        {
            Status = status;
            General = general;
            Developer = developer;
            Database = database;
            Tools = tools;
            this.serverConfiguration = serverConfiguration;
            this.adminConfiguration = adminConfiguration;
            this.viewService = viewService;
            this.dispatcherService = dispatcherService;

            // Both commands get General.IsModificationsAllowed as their condition. It becomes true
            // only at the end of OnLoaded, after the values are filled.
            SaveCommand = new SaveCommand(() => General.IsModificationsAllowed, GetServerSettings, GetWebServiceSettings, Validate, OnSaved, serviceCommands);
            // Defaults are applied through PopulateValues, the same path the stored settings take.
            DefaultValuesCommand = new DefaultValuesCommand(() => General.IsModificationsAllowed, PopulateValues, adminConfiguration);
        }

        public string Title => adminConfiguration.ApplicationTitle;

        public bool IsSupportingDeveloperApi => adminConfiguration.IsSupportingDeveloperApi;

        public IStatusControlViewModel Status { get; }

        public IGeneralControlViewModel General { get; }

        public IDeveloperControlViewModel Developer { get; }

        public IDatabaseControlViewModel Database { get; }

        public IToolsControlViewModel Tools { get; }

        public ICommand SaveCommand { get; }

        public ICommand DefaultValuesCommand { get; }

        public override void OnLoaded()
        {
            // Web service settings are read only when the developer API is supported. Passing null
            // makes PopulateValues leave the Developer tab untouched.
            PopulateValues(ReadServerSettings(), IsSupportingDeveloperApi ? ReadWebServiceSettings() : null);
            // Modifications are switched on only after every tab holds the stored values.
            General.IsModificationsAllowed = true;
            Developer.IsModificationsAllowed = true;
            Database.IsModificationsAllowed = true;
            Tools.OnLoaded();
        }

        private ServerSettings ReadServerSettings()
        {
            // ProxyType is stored as an int and cast. An int without a matching member still casts
            // without error.
            return new ServerSettings
            {
                ServerFriendlyName = serverConfiguration.DetermineServerFriendlyName(),
                ServerPort = serverConfiguration.DetermineServerPortNumber(),
                ProxyType = (ProxyType)serverConfiguration.DetermineProxyType(),
                Proxy = serverConfiguration.DetermineProxyHost(),
                ProxyPort = serverConfiguration.DetermineProxyPort(),
                ProxyUsername = serverConfiguration.DetermineProxyUsername(),
                ProxyPassword = serverConfiguration.DetermineProxyPassword(),
                ProxyBypass = serverConfiguration.DetermineProxyBypassLocals(),
                ProxyExceptions = serverConfiguration.DetermineProxyExceptions(),
                BackupDir = serverConfiguration.DetermineBackupDirectory(),
                BackupCount = serverConfiguration.DetermineBackupCount(),
                Telemetry = serverConfiguration.DeterminTelemetry()
            };
        }

        private WebServiceSettings ReadWebServiceSettings()
        {
            return new WebServiceSettings
            {
                UseWebServices = serverConfiguration.DetermineUseWebServices(),
                WebServicePort = serverConfiguration.DetermineWebServicePort(),
                UseSsl = serverConfiguration.DetermineUseSsl(),
                UseMetadataExchange = serverConfiguration.DetermineUseMetadataExchange()
            };
        }

        private void PopulateValues(ServerSettings serverSettings, WebServiceSettings webServiceSettings)
        {
            General.PopulateValues(serverSettings);
            Database.PopulateValues(serverSettings.BackupDir, serverSettings.BackupCount);
            // Null here means the developer API is not supported, so the Developer tab keeps its
            // values.
            if (webServiceSettings != null)
            {
                Developer.PopulateValues(webServiceSettings);
            }
        }

        /// <summary>
        /// Read when saving; Validate has already passed, so the ports parse.
        /// </summary>
        private ServerSettings GetServerSettings()
        {
            // ServerPort uses int.Parse and would throw if Validate had not passed first. The
            // proxy port is optional: with NumberStyles.None, a value such as "", " 8080" or "-1"
            // is stored as null.
            return new ServerSettings
            {
                ServerFriendlyName = General.ServerName,
                ServerPort = int.Parse(General.ServerHttpPort, CultureInfo.InvariantCulture),
                ProxyType = General.ProxyType,
                Proxy = General.ProxyAddress,
                ProxyPort = int.TryParse(General.ProxyPort, NumberStyles.None, CultureInfo.InvariantCulture, out var proxyPort) ? proxyPort : (int?)null,
                ProxyUsername = General.ProxyUsername,
                ProxyPassword = General.ProxyPassword,
                ProxyBypass = General.IsBypassingLocal,
                ProxyExceptions = General.ProxyExceptions,
                BackupDir = Database.BrowseViewModel.Path,
                BackupCount = Database.DaysToKeepBackup,
                Telemetry = General.IsTelemetryEnabled
            };
        }

        private WebServiceSettings GetWebServiceSettings()
        {
            // Without the developer API, no web service settings are produced for saving.
            if (!IsSupportingDeveloperApi)
            {
                return null;
            }

            // A failed parse leaves port at 0, and 0 is what gets saved.
            int.TryParse(Developer.DeveloperApiPort, NumberStyles.None, CultureInfo.InvariantCulture, out var port);
            return new WebServiceSettings
            {
                UseWebServices = Developer.IsDeveloperApiEnabled,
                WebServicePort = port,
                UseSsl = Developer.IsSslEnabled,
                UseMetadataExchange = Developer.IsMetadataExchangeEnabled
            };
        }

        private bool Validate()
        {
            // Developer counts toward validity only when the developer API is supported, matching
            // what is read and saved.
            return General.IsValid && Database.IsValid && (!IsSupportingDeveloperApi || Developer.IsValid);
        }

        /// <summary>
        /// Runs on the helper's callback thread, so the message is shown through the dispatcher.
        /// </summary>
        private void OnSaved(bool isSuccessful)
        {
            // The message box is owned by Application.Current.MainWindow, so that property is also
            // read on the UI thread inside the dispatch.
            dispatcherService.DispatchOnUIThread(() => viewService.ShowMessageBox(
                Application.Current.MainWindow,
                isSuccessful ? Resources.SettingsChanged : Resources.Save_Error,
                Title,
                MessageBoxButton.OK,
                isSuccessful ? MessageBoxImage.Information : MessageBoxImage.Error));
        }
    }
}
