/*
 * Runs IMaintenance, resolved from a container built over the DatabaseMaintenance assembly,
 * against embedded Firebird databases that each test creates in its own temporary folder. Create
 * writes an APPSETTINGS table holding DBVersion, a shutdown counter of 3 and, when given, DBType,
 * and then runs extra statements that seed rows the maintenance is expected to clean. Each test
 * plans with GetMaintenanceInfoAsync first, because PerformMaintenanceAsync takes that plan. The
 * asserts then read row counts, settings and page size back through Count and Scalar. Dispose
 * clears connection pools before it deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Axis.DependencyInjection;
using DatabaseMaintenance;
using DatabaseMaintenance.Exceptions;
using FirebirdSql.Data.FirebirdClient;
using Xunit;

namespace DatabaseMaintenance.Tests
{
    /// <summary>
    /// 003 resolved through the container as 004 does, run on Firebird 3 databases made here.
    /// </summary>
    public sealed class MaintenanceTests : IDisposable
    {
        /// <summary>
        /// The embedded client library is looked for beside the test binaries, and ConnectionString
        /// points every connection at it.
        /// </summary>
        private static readonly string ClientLibrary = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Firebird3_x64\\fbclient.dll");

        /// <summary>
        /// ALARMKEYVALUE holds ids 1 and 2 but ALARM holds only 1, and LOGKEYVALUE holds 1 and 3
        /// but LOGOBJECT holds only 1. The tests expect the orphan rows removed (2 to 1 and 2 to 1)
        /// and ALARMSEQUENCEIDS emptied (1 to 0).
        /// </summary>
        private static readonly string[] LogTables =
        {
            "CREATE TABLE ALARM (ALARM_ID INTEGER)", "CREATE TABLE ALARMKEYVALUE (ALARM_ID INTEGER)",
            "CREATE TABLE ALARMSEQUENCEIDS (ID INTEGER)", "CREATE TABLE LOGOBJECT (LOG_ID INTEGER)",
            "CREATE TABLE LOGKEYVALUE (LOG_ID INTEGER)",
            "INSERT INTO ALARM VALUES (1)", "INSERT INTO ALARMKEYVALUE VALUES (1)", "INSERT INTO ALARMKEYVALUE VALUES (2)",
            "INSERT INTO ALARMSEQUENCEIDS VALUES (2)", "INSERT INTO LOGOBJECT VALUES (1)",
            "INSERT INTO LOGKEYVALUE VALUES (1)", "INSERT INTO LOGKEYVALUE VALUES (3)",
        };

        /// <summary>
        /// Only sequence 1 and file 1 exist, so of the FILE_SEQ links (1,1), (2,1) and (1,2), only
        /// (1,1) points at both. The expected count after maintenance is 1.
        /// </summary>
        private static readonly string[] RecordingTables =
        {
            "CREATE TABLE RECORDING_SEQUENCE (RECORDING_SEQUENCE_ID INTEGER)", "CREATE TABLE RECORDING_FILE (RECORDING_FILE_ID INTEGER)",
            "CREATE TABLE FILE_SEQ (SEQ_ID INTEGER, FILE_ID INTEGER)",
            "INSERT INTO RECORDING_SEQUENCE VALUES (1)", "INSERT INTO RECORDING_FILE VALUES (1)",
            "INSERT INTO FILE_SEQ VALUES (1, 1)", "INSERT INTO FILE_SEQ VALUES (2, 1)", "INSERT INTO FILE_SEQ VALUES (1, 2)",
        };

        /// <summary>
        /// One firmware row has a camera model and the other has NULL. After maintenance the tests
        /// expect 1 row.
        /// </summary>
        private static readonly string[] FirmwareTable =
        {
            "CREATE TABLE FIRMWARE_CAMERAMODELFIRMWARE (ID INTEGER, CAMERAMODEL VARCHAR(50))",
            "INSERT INTO FIRMWARE_CAMERAMODELFIRMWARE VALUES (1, 'M1')", "INSERT INTO FIRMWARE_CAMERAMODELFIRMWARE VALUES (2, NULL)",
        };

        /// <summary>
        /// xunit builds a new class instance for each test, so each test gets a fresh folder named
        /// from a new GUID and no test sees another's database files.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dbm-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly IMaintenance maintenance;

        public MaintenanceTests()
        {
            var builder = new ContainerBuilder();
            builder.RegisterAllTypesInAssemblies("DatabaseMaintenance");
            maintenance = builder.Build().Resolve<IMaintenance>();
        }

        private string MainPath => Path.Combine(folder, "ADM.FDB");

        private string LogsPath => Path.Combine(folder, "ADM_LOGS.FDB");

        private string RecordingsPath => Path.Combine(folder, "ADM_RECORDINGS.FDB");

        /// <summary>
        /// With no file, planning must report that the database is missing. With a text file in its
        /// place, planning must report that it cannot connect.
        /// </summary>
        [Theory]
        [InlineData(false, typeof(DatabaseNotFoundException))]
        [InlineData(true, typeof(DatabaseConnectException))]
        public async Task Planning_refuses_a_missing_or_unreadable_database(bool fileExists, Type expected)
        {
            if (fileExists)
            {
                File.WriteAllText(MainPath, "not a database");
            }

            await Assert.ThrowsAsync(expected, () => maintenance.GetMaintenanceInfoAsync(Parameters()));
        }

        /// <summary>
        /// Version 200 without DBType means the main database plus LICENSE.FDB, giving 2 files and
        /// BelowVersion228. Version 230 with DBType means main, logs and recordings, giving 3 files
        /// and Version228AndAbove.
        /// </summary>
        [Theory]
        [InlineData("200", null, 2, "BelowVersion228")]
        [InlineData("230", "MainValueObjectBase", 3, "Version228AndAbove")]
        public async Task Planning_picks_the_version_and_its_database_files(string dbVersion, string dbType, int files, string version)
        {
            Create(MainPath, dbVersion, dbType);
            // DBType is left out for the older layout, which keeps a licence database instead of
            // separate log and recording databases.
            if (dbType == null)
            {
                Create(Path.Combine(folder, "LICENSE.FDB"), dbVersion, null);
            }
            else
            {
                Create(LogsPath, dbVersion, "LogValueObjectBase");
                Create(RecordingsPath, dbVersion, "RecordingValueObjectBase");
            }

            MaintenanceInfo info = await maintenance.GetMaintenanceInfoAsync(Parameters());

            Assert.Equal(files, info.DatabaseFileCount);
            Assert.Equal(version, info.MaintenanceVersion.GetType().Name);
            Assert.Equal(12, info.MinimumOdsVersion.Major);
        }

        [Fact]
        public async Task Maintenance_cleans_validates_and_rebuilds_each_database_and_keeps_the_copies()
        {
            string main = Create(MainPath, "230", "MainValueObjectBase", FirmwareTable);
            string logs = Create(LogsPath, "230", "LogValueObjectBase", LogTables);
            string recordings = Create(RecordingsPath, "230", "RecordingValueObjectBase", RecordingTables);
            // A thread-safe queue collects the progress steps, whichever thread delivers them.
            var steps = new ConcurrentQueue<MaintenanceProgressStep>();

            MaintenanceInfo info = await maintenance.GetMaintenanceInfoAsync(Parameters());
            MaintenanceResult result = await maintenance.PerformMaintenanceAsync(info, new Axis.Core.Threading.Progress<MaintenanceProgress>(p => steps.Enqueue(p.MaintenanceProgressStep)));

            Assert.Equal(MaintenanceResult.Success, result);
            Assert.Equal(new[] { 1, 0, 1 }, new[] { "ALARMKEYVALUE", "ALARMSEQUENCEIDS", "LOGKEYVALUE" }.Select(t => Count(logs, t)));
            Assert.Equal(1, Count(recordings, "FILE_SEQ"));
            Assert.Equal(1, Count(main, "FIRMWARE_CAMERAMODELFIRMWARE"));
            // Create stored 3 for this counter, so 0 shows the maintenance reset it.
            Assert.Equal("0", Scalar(main, "SELECT DBVALUE FROM APPSETTINGS WHERE DBKEY = 'NoOfUnexpectedServerShutdowns'"));
            foreach (string database in new[] { main, logs, recordings })
            {
                Assert.Equal("1", Scalar(database, "SELECT DBVALUE FROM APPSETTINGS WHERE DBKEY = 'AcsDatabaseMaintainerCounter'"));
                // Create made each database with 4096-byte pages, so 16384 shows the database was
                // rebuilt and not only cleaned.
                Assert.Equal(16384, Convert.ToInt32(Scalar(database, "SELECT MON$PAGE_SIZE FROM MON$DATABASE")));
            }

            Assert.Contains(MaintenanceProgressStep.ValidationCompleted, steps);
            // No .fbk backup files may be left in the folder once maintenance ends.
            Assert.Empty(Directory.GetFiles(folder, "*.fbk"));
            string copies = Directory.GetDirectories(Path.Combine(folder, "backup"), "PreMaintenance_*").Single();
            Assert.Equal(3, Directory.GetFiles(copies).Length);
            // The pre-maintenance copy still has both ALARMKEYVALUE rows, which shows it was taken
            // before cleaning.
            Assert.Equal(2, Count(ConnectionString(Path.Combine(copies, "ADM_LOGS.FDB")), "ALARMKEYVALUE"));
        }

        [Fact]
        public async Task Below_version_228_the_main_database_is_cleaned_and_the_licence_database_only_rebuilt()
        {
            // Below version 228 the log, recording and firmware tables all live in the main
            // database, so all three seed sets go there.
            string main = Create(MainPath, "200", null, LogTables.Concat(RecordingTables).Concat(FirmwareTable).ToArray());
            string licence = Create(Path.Combine(folder, "LICENSE.FDB"), "200", null, LogTables);

            MaintenanceInfo info = await maintenance.GetMaintenanceInfoAsync(Parameters());
            MaintenanceResult result = await maintenance.PerformMaintenanceAsync(info, new Axis.Core.Threading.Progress<MaintenanceProgress>(null));

            Assert.Equal(MaintenanceResult.Success, result);
            Assert.Equal(new[] { 1, 0, 1, 1, 1 }, new[] { "ALARMKEYVALUE", "ALARMSEQUENCEIDS", "LOGKEYVALUE", "FILE_SEQ", "FIRMWARE_CAMERAMODELFIRMWARE" }.Select(t => Count(main, t)));
            Assert.Equal("0", Scalar(main, "SELECT DBVALUE FROM APPSETTINGS WHERE DBKEY = 'NoOfUnexpectedServerShutdowns'"));
            // The licence database gets the same log seed, but its 2 rows stay: below version 228
            // it is rebuilt (page size 16384) without being cleaned.
            Assert.Equal(2, Count(licence, "ALARMKEYVALUE"));
            Assert.Equal(16384, Convert.ToInt32(Scalar(licence, "SELECT MON$PAGE_SIZE FROM MON$DATABASE")));
        }

        [Fact]
        public async Task A_failed_compression_puts_the_pre_maintenance_copy_back()
        {
            Create(MainPath, "230", "MainValueObjectBase");
            string logs = Create(LogsPath, "230", "LogValueObjectBase", LogTables);
            // gbak cannot write its backup file where a folder stands.
            Directory.CreateDirectory(LogsPath + ".fbk");

            MaintenanceInfo info = await maintenance.GetMaintenanceInfoAsync(Parameters());
            MaintenanceResult result = await maintenance.PerformMaintenanceAsync(info, new Axis.Core.Threading.Progress<MaintenanceProgress>(null));

            // The blocked backup makes the compression step fail, and the run reports that step as
            // the failure.
            Assert.Equal(MaintenanceResult.CompressionFailed, result);
            Assert.Equal(2, Count(logs, "ALARMKEYVALUE"));
            // The logs database is back to both seed rows and 4096-byte pages, so the restored
            // copy also undid the cleaning.
            Assert.Equal(4096, Convert.ToInt32(Scalar(logs, "SELECT MON$PAGE_SIZE FROM MON$DATABASE")));
        }

        public void Dispose()
        {
            // Clearing pools releases any connection still holding a database file open, which
            // would otherwise make the delete fail.
            FbConnection.ClearAllPools();
            try
            {
                // A file that is still locked only leaves the folder behind and does not fail the
                // test.
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
        }

        private MaintenanceParameters Parameters() =>
            new MaintenanceParameters(MainPath, folder, MaintenanceCaller.StandaloneDatabaseMaintainer);

        /// <summary>
        /// Every connection uses the embedded server with pooling off, so disposing a connection
        /// closes its database file.
        /// </summary>
        private static string ConnectionString(string path) => new FbConnectionStringBuilder
        {
            Database = path,
            ServerType = FbServerType.Embedded,
            UserID = "SYSDBA",
            Password = "masterkey",
            Charset = "UTF8",
            Pooling = false,
            ClientLibrary = ClientLibrary,
        }.ToString();

        private static string Create(string path, string dbVersion, string dbType, params string[] statements)
        {
            string connectionString = ConnectionString(path);
            // The arguments are page size 4096, forced writes on and overwrite allowed. The page
            // size is the baseline the rebuild asserts compare against.
            FbConnection.CreateDatabase(connectionString, 4096, true, true);
            // The inserts take their ids from HIBERNATE_SEQUENCE, so the sequence must be created
            // before them in this array.
            var settings = new[]
            {
                "CREATE TABLE APPSETTINGS (SETTING_ID BIGINT, VERSION INTEGER, DBKEY VARCHAR(100), DBVALUE VARCHAR(100), LASTSAVED TIMESTAMP, CREATEDTIME TIMESTAMP)",
                "CREATE SEQUENCE HIBERNATE_SEQUENCE",
                $"INSERT INTO APPSETTINGS (SETTING_ID, DBKEY, DBVALUE) VALUES (NEXT VALUE FOR HIBERNATE_SEQUENCE, 'DBVersion', '{dbVersion}')",
                "INSERT INTO APPSETTINGS (SETTING_ID, DBKEY, DBVALUE) VALUES (NEXT VALUE FOR HIBERNATE_SEQUENCE, 'NoOfUnexpectedServerShutdowns', '3')",
            };
            if (dbType != null)
            {
                settings = settings.Append($"INSERT INTO APPSETTINGS (SETTING_ID, DBKEY, DBVALUE) VALUES (NEXT VALUE FOR HIBERNATE_SEQUENCE, 'DBType', '{dbType}')").ToArray();
            }

            using (var connection = new FbConnection(connectionString))
            {
                connection.Open();
                // Settings run first so the planner finds DBVersion whatever the extra statements
                // add.
                foreach (string statement in settings.Concat(statements))
                {
                    using (var command = new FbCommand(statement, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }

            // Returning the connection string lets tests query the same database afterwards.
            return connectionString;
        }

        private static int Count(string connectionString, string table) =>
            Convert.ToInt32(Scalar(connectionString, "SELECT COUNT(*) FROM " + table));

        /// <summary>
        /// Each query opens its own connection and disposes it, so no file stays open between
        /// asserts.
        /// </summary>
        private static object Scalar(string connectionString, string sql)
        {
            using (var connection = new FbConnection(connectionString))
            {
                connection.Open();
                using (var command = new FbCommand(sql, connection))
                {
                    return command.ExecuteScalar();
                }
            }
        }
    }
}
