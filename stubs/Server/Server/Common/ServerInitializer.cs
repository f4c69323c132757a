// Stand-in for the maker's Server library: ServerInitializer, written from its caller (001's Main).
using System;
using System.ServiceProcess;
using System.Threading;
using Axis.DependencyInjection;
using CA.Core.ApplicationSettings;

namespace Server.Common
{
    public static class ServerInitializer
    {
        /// <summary>
        /// Runs the settings and type callbacks, builds the container and the controller, and hands the
        /// controller to the service for the service host; started outside a service host, the controller
        /// runs in the foreground until Ctrl+C.
        /// </summary>
        public static void StartServer(AxisProduct product, Action registerSettings, Action<ContainerBuilder> registerTypes,
            Func<IServerController, ServiceBase> createService)
        {
            if (!log4net.LogManager.GetRepository().Configured)
            {
                log4net.Config.BasicConfigurator.Configure();
            }

            registerSettings();
            var builder = new ContainerBuilder();
            registerTypes(builder);
            using (var resolver = builder.Build())
            {
                var controller = new ServerController(product, resolver);
                if (RunsInServiceHost)
                {
                    ServiceBase.Run(createService(controller));
                    return;
                }

                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                controller.Start();
                Console.WriteLine("Server running in the foreground; Ctrl+C stops it.");
                stop.WaitOne();
                controller.StopServer(false);
            }
        }

        /// <summary>Windows: not an interactive session. Mono: started by mono-service.</summary>
        private static bool RunsInServiceHost => Type.GetType("Mono.Runtime") == null
            ? !Environment.UserInteractive
            : Environment.GetCommandLineArgs()[0].EndsWith("mono-service.exe", StringComparison.OrdinalIgnoreCase);
    }
}
