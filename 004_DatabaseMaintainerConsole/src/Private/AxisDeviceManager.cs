/*
 * Describes the Device Manager product. Its database, ADM.FDB, lies in its Server folder. Its
 * service name, ending in Pro, differs from its data folder name. It uses the shared maintainer
 * directory and the AdmSetup caller.
 */
using System.IO;
using DatabaseMaintenance;

namespace DatabaseMaintainerConsole.Private
{
  internal class AxisDeviceManager : AxisProduct
  {
    private static string ServerDataDirectory => Path.Combine(
      AxisApplicationDataDirectory,
      "AXIS Device Manager Server");

    public override string MainDbFilePath => Path.Combine(ServerDataDirectory, "ADM.FDB");

    public override string DatabaseMaintainerDirectory => Path.Combine(
      AxisApplicationDataDirectory,
      "AXIS Database Maintainer");

    public override string AxisService => "AXIS Device Manager Pro";

    public override string DataDirectory => Path.Combine(AxisApplicationDataDirectory, "AXIS Device Manager");

    public override MaintenanceCaller MaintenanceCaller => MaintenanceCaller.AdmSetup;
  }
}
