/*
 * Describes the Camera Station product. Its database, ACS.FDB, lies in a Server folder under the
 * shared Axis data root. Its service name must match an installed service exactly, and it reports
 * itself as the standalone maintainer caller.
 */
using System.IO;
using DatabaseMaintenance;

namespace DatabaseMaintainerConsole.Private
{
  internal class AxisCameraStation : AxisProduct
  {
    private static string ServerDataDirectory => Path.Combine(
      AxisApplicationDataDirectory,
      "AXIS Camera Station Server");

    public override string MainDbFilePath => Path.Combine(ServerDataDirectory, "ACS.FDB");

    public override string DatabaseMaintainerDirectory => Path.Combine(
      AxisApplicationDataDirectory,
      "AXIS Database Maintainer");

    public override string AxisService => "AXIS Camera Station";

    public override string DataDirectory => Path.Combine(AxisApplicationDataDirectory, "AXIS Camera Station");

    public override MaintenanceCaller MaintenanceCaller => MaintenanceCaller.StandaloneDatabaseMaintainer;
  }
}
