/*
 * Maps a ProductType to a product description. Acs always yields Camera Station. Adm yields Device
 * Manager when its data folder exists, otherwise Camera Management when that folder exists, and
 * Device Manager when neither exists.
 */
using System;
using System.IO;
using DatabaseMaintainerConsole.Private;

namespace DatabaseMaintainerConsole
{
  public static class ProductFactory
  {
    private static readonly string AxisApplicationDataDirectory = Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
      "Axis Communications");
    private static readonly string AdmDataDirectory = Path.Combine(AxisApplicationDataDirectory, "AXIS Device Manager");
    private static readonly string AcmDataDirectory =
      Path.Combine(AxisApplicationDataDirectory, "AXIS Camera Management");

    public static IAxisProduct CreateAxisProduct(ProductType productType)
    {
      switch (productType)
      {
        case ProductType.Acs:
          return new AxisCameraStation();
        case ProductType.Adm:
          // For example, with only the AXIS Camera Management folder present, this check fails and
          // the next one returns AxisCameraManagement; with both present, Device Manager wins.
          if (Directory.Exists(AdmDataDirectory))
          {
            return new AxisDeviceManager();
          }

          if (Directory.Exists(AcmDataDirectory))
          {
            return new AxisCameraManagement();
          }

          return new AxisDeviceManager();
        default:
          // Reached only for values outside the two named members, such as an integer cast to
          // ProductType.
          throw new NotSupportedException();
      }
    }
  }
}
