/*
 * Describes the Camera Management product. Its database, ACM.FDB, lies in a separate Server folder
 * under the shared Axis data root. It shares the maintainer directory with the other products and
 * reports itself as the AdmSetup caller.
 */
using System.IO;
using DatabaseMaintenance;

namespace DatabaseMaintainerConsole.Private
{
  internal class AxisCameraManagement : AxisProduct
  {
    private static string ServerDataDirectory => Path.Combine(
      AxisApplicationDataDirectory,
      "AXIS Camera Management Server");

    public override string MainDbFilePath => Path.Combine(ServerDataDirectory, "ACM.FDB");

    public override string DatabaseMaintainerDirectory => Path.Combine(
      AxisApplicationDataDirectory,
      "AXIS Database Maintainer");

    public override string AxisService => "AXIS Camera Management";

    public override string DataDirectory => Path.Combine(AxisApplicationDataDirectory, "AXIS Camera Management");

    public override MaintenanceCaller MaintenanceCaller => MaintenanceCaller.AdmSetup;
  }
}
