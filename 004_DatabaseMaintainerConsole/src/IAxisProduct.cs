/*
 * Describes one product's database file, directories, Windows service name and maintenance caller.
 */
using DatabaseMaintenance;

namespace DatabaseMaintainerConsole
{
  public interface IAxisProduct
  {
    string MainDbFilePath { get; }
    string DatabaseMaintainerDirectory { get; }
    string AxisService { get; }
    string DataDirectory { get; }
    MaintenanceCaller MaintenanceCaller { get; }
  }
}
