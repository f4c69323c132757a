using System;
using System.Linq;
using System.Windows;
using AcmConfig.ApplicationSettings;
using AcmConfig.RegistryAccess;
using Admin.Help;
using Admin.Process;
using Admin.UI.UpgradeNotification;
using Axis.DependencyInjection;
using CA.Core;
using CA.Core.ApplicationSettings;

namespace Admin
{
    public static class Program
    {
        /// <summary>
        /// The argument the console helper passes when it starts this program again, see StartupService.
        /// </summary>
        private const string StartupOptionsArg = "startupOptions=";

        [STAThread]
        public static void Main(string[] args)
        {
            // Settings are registered first, because Run reads them back through
            // SettingsService.Get when it builds the container.
            RegisterSettings();

            // A further copy lets the running one take the foreground before handing over to it.
            new ApplicationWindowBehaviour().AllowSetForegroundWindow();

            var singleInstanceApplication = new SingleInstanceApplication();
            // Run is only attached here. It is executed when the single-instance application
            // raises Startup.
            singleInstanceApplication.Startup += (sender, e) => Run(singleInstanceApplication, args);
            singleInstanceApplication.Run(args);
        }

        private static void RegisterSettings()
        {
            SettingsService.Init();
            IProductInformation productInformation = new AcmProductInformation(AxisProductType.Acm);
            ILocations locations = new AcmLocations(productInformation);

            SettingsService.Register<IProductInformation>(productInformation);
            SettingsService.Register<IServerAdminSettings>(new ServerRegistryAccessor(false));
            SettingsService.Register<ILocations>(locations);
            SettingsService.Register<IServerDefaultValues>(new AcmServerDefaultValues(locations));
        }

        /// <summary>
        /// Runs in the first copy only, until the main window is closed.
        /// </summary>
        private static void Run(SingleInstanceApplication singleInstanceApplication, string[] args)
        {
            var app = new App();
            singleInstanceApplication.App = app;

            var builder = new ContainerBuilder();
            // Types are picked up from these assemblies by name. A type outside them needs its own
            // registration, as below.
            builder.RegisterAllTypesInAssemblies("AdmAdmin", "DatabaseMaintenance", "Axis.UI", "CA.Core");
            // ServerConfiguration reads the server's port through Func<bool, IIncomingPortsSettings>.
            builder.Register<ServerRegistryAccessor>();
            // These are the same instances that SettingsService holds, so both sides share one
            // object.
            builder.RegisterAsSingleInstance(SettingsService.Get<IProductInformation>());
            builder.RegisterAsSingleInstance(SettingsService.Get<ILocations>());
            IResolver container = builder.Build();

            var startupService = container.Resolve<IStartupService>();
            // The prefix is matched case-insensitively. Only the first matching argument is used.
            var startupOptions = args.FirstOrDefault(arg => arg.StartsWith(StartupOptionsArg, StringComparison.OrdinalIgnoreCase));
            if (startupOptions != null)
            {
                startupService.AddStartupOptions(StartupService.ConvertArgsStartupOptions(startupOptions));
            }

            // Starts listening on the global admin shutdown event before any window exists.
            new ApplicationShutdownService(AcmIpcInfo.GlobalAdminShutdownEventName).Start();
            container.Resolve<IUpgradeNotificationService>().Start();
            container.Resolve<IAdminHelpService>().RegisterHelpCommandHandler();

            var mainWindow = new MainWindow { DataContext = container.Resolve<MainWindowViewModel>() };
            var startup = startupService.StartupOptions;
            // Without startup options, the window keeps its default placement and shows the first
            // tab.
            if (startup != null)
            {
                // Manual is required, otherwise WPF ignores Left and Top.
                mainWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                mainWindow.Left = startup.Left;
                mainWindow.Top = startup.Top;
                mainWindow.WindowState = startup.WindowState;
                mainWindow.MainTabControl.SelectedIndex = startup.TabIndex;
            }

            // Blocks until the main window is closed.
            app.Run(mainWindow);
        }
    }
}
