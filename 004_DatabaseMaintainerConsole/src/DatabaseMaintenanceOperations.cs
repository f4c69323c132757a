/*
 * Runs one database maintenance pass for a product and turns its outcome into a process exit code.
 * RunMaintenanceAsync stops the product's Windows service if it is running or starting, then calls
 * MaintainDatabaseAsync. A finally block starts the service again only when it had been running,
 * so the restart happens even if maintenance throws. MaintainDatabaseAsync asks the injected
 * IMaintenance for maintenance info and then performs it. The resulting value is logged and mapped
 * to SuccessResult or FailedResult.
 */
using System;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using Axis.DependencyInjection;
using DatabaseMaintenance;
using DatabaseMaintenance.Exceptions;

namespace DatabaseMaintainerConsole
{
  public class DatabaseMaintenanceOperations
  {
    /// <summary>
    /// Applies to each wait on the service separately, so stopping a service that is still starting
    /// can take up to twice this, 240 seconds.
    /// </summary>
    private static readonly TimeSpan ServiceTimeout = TimeSpan.FromSeconds(120);

    private readonly IMaintenance maintenance;

    public DatabaseMaintenanceOperations(IMaintenance maintenance)
    {
      this.maintenance = maintenance;
    }

    /// <summary>
    /// Exit code 0 that Program.Main returns; a database that was not found also counts as success.
    /// </summary>
    public static int SuccessResult
    {
      get
      {
        return 0;
      }
    }

    /// <summary>
    /// Exit code 1, returned for every failed maintenance step, for an unrecognised result and for
    /// bad command line parameters.
    /// </summary>
    public static int FailedResult
    {
      get
      {
        return 1;
      }
    }

    internal async Task<int> RunMaintenanceAsync(IAxisProduct product)
    {
      var partialResult = new Axis.Core.Threading.Progress<MaintenanceProgress>(null);
      string axisService = product.AxisService;
      // Captured before stopping, so the finally block restarts only a service that was running or
      // start-pending here; a stopped or missing service stays as it was.
      bool wasRunning = ServiceControlService.IsServiceRunning(axisService);
      if (wasRunning)
      {
        await ServiceControlService.StopServiceAsync(axisService, ServiceTimeout);
      }

      MaintenanceResult result;
      try
      {
        result = await MaintainDatabaseAsync(product, partialResult);
      }
      finally
      {
        if (wasRunning)
        {
          await ServiceControlService.StartServiceAsync(axisService, ServiceTimeout);
        }
      }

      // DatabaseNotFound maps to success because there is nothing to maintain; every other value
      // except Success maps to failure.
      switch (result)
      {
        case MaintenanceResult.DatabaseNotFound:
          Log.Info("Database was not found.");
          return SuccessResult;
        case MaintenanceResult.DatabaseAccessFailed:
          Log.Info("Database access failed.");
          return FailedResult;
        case MaintenanceResult.SetDatabaseAccessModeFailed:
          Log.Error("Database maintenance step SetDatabaseAccessMode failed.");
          return FailedResult;
        case MaintenanceResult.ValidationFailed:
          Log.Error("Database maintenance step Validation failed.");
          return FailedResult;
        case MaintenanceResult.CompressionFailed:
          Log.Error("Database maintenance step Compression failed.");
          return FailedResult;
        case MaintenanceResult.RebuildFailed:
          Log.Error("Database maintenance step Rebuild failed.");
          return FailedResult;
        case MaintenanceResult.BackupFolderCreationFailed:
          Log.Error("Database maintenance step BackupFolderCreation failed.");
          return FailedResult;
        case MaintenanceResult.Success:
          Log.Info("Database maintenance performed successfully.");
          return SuccessResult;
        default:
          Log.Error("Unknown state returned from database maintenance.");
          Asserter.Fail("Unknown state {0}", result);
          return FailedResult;
      }
    }

    /// <summary>
    /// Turns the not-found and connect exceptions into result values, so the service restart in the
    /// caller still runs. Any other exception passes through to the caller.
    /// </summary>
    private async Task<MaintenanceResult> MaintainDatabaseAsync(IAxisProduct product, Axis.Core.Threading.Progress<MaintenanceProgress> partialResult)
    {
      try
      {
        // The maintenance info is fetched first, and the progress object from the caller is passed
        // only to the second call that performs the work.
        var parameters = new MaintenanceParameters(
          product.MainDbFilePath,
          product.DatabaseMaintainerDirectory,
          product.MaintenanceCaller);
        MaintenanceInfo maintenanceInfo = await maintenance.GetMaintenanceInfoAsync(parameters);
        return await maintenance.PerformMaintenanceAsync(maintenanceInfo, partialResult);
      }
      catch (DatabaseNotFoundException)
      {
        Log.Info($"Database {product.MainDbFilePath} was not found.");
        return MaintenanceResult.DatabaseNotFound;
      }
      catch (DatabaseConnectException dataAccessFailureException)
      {
        Log.Error("Could not connect to database {0}", dataAccessFailureException);
        return MaintenanceResult.DatabaseAccessFailed;
      }
    }
  }
}
