using System;
using System.IO;
using System.Threading.Tasks;
using AcmConfig.ApplicationSettings;
using Admin.Database;
using Axis.DependencyInjection;
using CA.Core;
using CA.Core.ApplicationSettings;
using DatabaseMaintenance;
using FirebirdSql.Data.FirebirdClient;
using Xunit;

namespace Admin.Tests
{
    /// <summary>
    /// The maintenance job's plan: DatabaseMaintenanceService with 006's product information and 003's maintenance
    /// from the container, as 012's start joins them (a container over AdmAdmin itself needs WPF, which Mono lacks),
    /// on a Firebird 3 set made here.
    /// </summary>
    public sealed class DatabaseMaintenanceTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "adm-" + Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public async Task MaintenanceInfo_ListsTheProductsThreeDatabases()
        {
            Create("ADM.FDB", "MainValueObjectBase");
            Create("ADM_LOGS.FDB", "LogValueObjectBase");
            Create("ADM_RECORDINGS.FDB", "RecordingValueObjectBase");
            var builder = new ContainerBuilder();
            builder.RegisterAllTypesInAssemblies("DatabaseMaintenance");
            var service = new DatabaseMaintenanceService(new ServerFolder(folder), new AcmProductInformation(AxisProductType.Acm), builder.Build().Resolve<IMaintenance>());

            MaintenanceInfo info = await service.GetMaintenanceInfoAsync();

            Assert.Equal(Path.Combine(folder, "ADM.FDB"), info.MainDatabaseFilePath);
            Assert.Equal(3, info.DatabaseFileCount);
            Assert.Equal(MaintenanceCaller.AdmAdmin, info.CallerOrigin);
        }

        public void Dispose()
        {
            FbConnection.ClearAllPools();
            Directory.Delete(folder, true);
        }

        private void Create(string name, string dbType)
        {
            string connectionString = new FbConnectionStringBuilder
            {
                Database = Path.Combine(folder, name),
                ServerType = FbServerType.Embedded,
                UserID = "SYSDBA",
                Password = "masterkey",
                Pooling = false,
                ClientLibrary = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Firebird3_x64\\fbclient.dll"),
            }.ToString();
            FbConnection.CreateDatabase(connectionString, 4096, true, true);
            using (var connection = new FbConnection(connectionString))
            {
                connection.Open();
                foreach (string statement in new[]
                {
                    "CREATE TABLE APPSETTINGS (DBKEY VARCHAR(100), DBVALUE VARCHAR(100))",
                    "INSERT INTO APPSETTINGS VALUES ('DBVersion', '230')",
                    $"INSERT INTO APPSETTINGS VALUES ('DBType', '{dbType}')",
                })
                {
                    using (var command = new FbCommand(statement, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
