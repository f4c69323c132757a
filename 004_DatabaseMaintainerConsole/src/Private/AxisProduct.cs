/*
 * Base class for the product descriptions. It gives them a common root, recomputed on each access,
 * under the machine-wide application data folder. Each subclass appends its own folder and file
 * names to that root.
 */
using System;
using System.IO;
using DatabaseMaintenance;

namespace DatabaseMaintainerConsole.Private
{
  internal abstract class AxisProduct : IAxisProduct
  {
    protected internal static string AxisApplicationDataDirectory => Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
      "Axis Communications");
    public abstract string MainDbFilePath { get; }
    public abstract string DatabaseMaintainerDirectory { get; }
    public abstract string AxisService { get; }
    public abstract string DataDirectory { get; }
    public abstract MaintenanceCaller MaintenanceCaller { get; }
  }
}
