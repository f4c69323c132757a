/*
 * Console entry point that picks the product from its single command line argument, configures
 * logging from that product's directories, builds the dependency container and runs maintenance,
 * returning its exit code. Unhandled exceptions, from the domain or the Windows Forms thread, are
 * logged as fatal and shown in a message box. A wrong argument count returns FailedResult before
 * anything else is set up. An unrecognised product name throws from GetProductType and reaches the
 * unhandled-exception handler.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Axis.Core.Logging;
using Axis.DependencyInjection;
using Axis.Log4NetLogger;

namespace DatabaseMaintainerConsole
{
  public static class Program
  {
    internal static string AcsCommandLineParameter => "ACS";
    internal static string AdmCommandLineParameter => "ADM";

    [STAThread]
    public static int Main(string[] args)
    {
      // Hooked first so that exceptions from everything below, including an unsupported product
      // name, are logged and shown.
      AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
      Application.ThreadException += Application_ThreadException;

      // An empty args array fails validation, so args[0] below is always present.
      if (!ValidateCommandLineParameters(args))
      {
        return DatabaseMaintenanceOperations.FailedResult;
      }

      IAxisProduct product = ProductFactory.CreateAxisProduct(GetProductType(args[0]));
      Log4NetConfigurationTemplate.GetConfigurationTemplate("log4net.config", product.DataDirectory)
        .Resolve(product.DatabaseMaintainerDirectory).Activate();

      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      var builder = new ContainerBuilder();
      // Registers types from both assemblies so the container can build
      // DatabaseMaintenanceOperations together with the IMaintenance it takes.
      builder.RegisterAllTypesInAssemblies("DatabaseMaintainerConsole", "DatabaseMaintenance");
      IResolver container = builder.Build();
      var databaseMaintenanceOperations = container.Resolve<DatabaseMaintenanceOperations>();

      Log.Info("Running DbMaintainer");
      Log.Info("First command line parameter is '{0}'", args[0]);

      // Blocks on the task to get the exit code, because Main is synchronous; any service restart
      // inside has finished by then.
      return databaseMaintenanceOperations.RunMaintenanceAsync(product).Result;
    }

    private static ProductType GetProductType(string unparsedApplicationName)
    {
      // Example: " --adm" trims to "--adm" and then to "adm", which matches ADM when case is
      // ignored.
      string applicationName = unparsedApplicationName.Trim().TrimStart('-');
      if (AcsCommandLineParameter.Equals(applicationName, StringComparison.OrdinalIgnoreCase))
      {
        return ProductType.Acs;
      }

      if (AdmCommandLineParameter.Equals(applicationName, StringComparison.OrdinalIgnoreCase))
      {
        return ProductType.Adm;
      }

      throw new ArgumentException(
        string.Format("Unsupported application name parameter '{0}'", applicationName),
        nameof(unparsedApplicationName));
    }

    private static bool ValidateCommandLineParameters(string[] args)
    {
      if (args == null)
      {
        Log.Fatal("Argument {0} cannot be null.", nameof(args));
        return false;
      }

      // Rejects a missing or extra argument; the product name is checked later in GetProductType.
      if (args.Length == 0)
      {
        Log.Fatal("Missing command line parameter, exactly one expected!");
        return false;
      }

      if (args.Length > 1)
      {
        Log.Fatal("Too many command line parameters, maximal one accepted!");
        return false;
      }

      return true;
    }

    private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
    {
      UnhandledException(e.Exception);
    }

    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      UnhandledException((Exception)e.ExceptionObject);
    }

    private static void UnhandledException(Exception exception)
    {
      Log.Fatal("Unhandled exception: {0}", exception);
      // Uses the hand icon with no caption and blocks until the user dismisses it.
      MessageBox.Show("Unhandled exception: " + exception, null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }
  }
}
