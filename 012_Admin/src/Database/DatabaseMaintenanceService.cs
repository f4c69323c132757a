/*
 * Finds the main database file in the server application folder and hands maintenance work to an
 * IMaintenance. The file name and the maintenance caller both depend on the product.
 * ExecutiveEdition uses ADM.FDB and any other product uses ACS.FDB. Size, existence and free-space
 * checks run their file system calls through TaskEx.Run. The disk passes the space check only when
 * its free space is strictly greater than twice the database size.
 */
using System.IO;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using CA.Core.ApplicationSettings;
using DatabaseMaintenance;

namespace Admin.Database
{
    public class DatabaseMaintenanceService : IDatabaseMaintenanceService
    {
        public DatabaseMaintenanceService(
            ILocations locations, IProductInformation productInformation, IMaintenance maintenance)
        {
            this.locations = locations;
            this.productInformation = productInformation;
            this.maintenance = maintenance;
        }

        public async Task<MaintenanceInfo> GetMaintenanceInfoAsync()
        {
            // The caller is keyed on Companion while the file name is keyed on ExecutiveEdition. A
            // product that is neither gets ACS.FDB with the AdmAdmin caller.
            MaintenanceCaller caller = this.productInformation.AxisProduct == AxisProduct.Companion ? 
                MaintenanceCaller.AcsAdmin : MaintenanceCaller.AdmAdmin;

            MaintenanceParameters parameters = new MaintenanceParameters(
                this.MainDatabasePath, 
                this.locations.ServerDebugLogFolderPathCurrentVersion, 
                caller);
            
            return await this.maintenance.GetMaintenanceInfoAsync(parameters);
        }

        public async Task<MaintenanceResult> MaintainDatabaseAsync(
            MaintenanceInfo maintenanceInfo, IPartialResult<MaintenanceProgress> maintenanceProgress)
        {
            Log.Info("Start maintenance.");

            return await this.maintenance.PerformMaintenanceAsync(maintenanceInfo, maintenanceProgress);
        }
        
        /// <summary>
        /// FileInfo.Length throws FileNotFoundException when the file is missing, and the exception
        /// surfaces from the awaited task.
        /// </summary>
        public async Task<long> GetDatabaseSizeAsync()
        {
            return await TaskEx.Run(() =>
            {
                var fileInfo = new FileInfo(this.MainDatabasePath);
                return fileInfo.Length;
            });
        }

        public async Task<bool> DatabaseExistsAsync()
        {
            return await TaskEx.Run(() => File.Exists(this.MainDatabasePath));
        }

        /// <summary>
        /// Example: a 3 GB database needs more than 6 GB free, and exactly 6 GB fails because the
        /// comparison is strict.
        /// </summary>
        public async Task<bool> DiskHasEnoughSpaceAsync(long databaseSize)
        {
            var space = await GetDiskFreeSpaceAsync(this.locations.UnversionedServerApplicationPath);
            var minimumFreeSpace = GetMinimumFreeSpace(databaseSize);
            return space > minimumFreeSpace;
        }

        public long GetMinimumFreeSpace(long databaseSize)
        {
            return databaseSize * 2L;
        }

        /// <summary>
        /// Measures free space on the drive of the path given, here the server application folder
        /// that also holds the database.
        /// </summary>
        private static async Task<long> GetDiskFreeSpaceAsync(string driveName)
        {
            return await TaskEx.Run(() =>
            {
                var driveInfo = new DriveInfo(driveName);
                return driveInfo.AvailableFreeSpace;
            });
        }

        private string MainDatabasePath => Path.Combine(this.locations.UnversionedServerApplicationPath, this.GetMainDatabaseName());

        private string GetMainDatabaseName()
        {
            return this.productInformation.AxisProduct == AxisProduct.ExecutiveEdition
                ? "ADM.FDB"
                : "ACS.FDB";
        }

        private readonly ILocations locations;
        private readonly IProductInformation productInformation;
        private readonly IMaintenance maintenance;
    }
}
