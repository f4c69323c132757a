/*
 * Builds one fixed set of server and discovery defaults in the constructor, from the machine name
 * and the install folders that ILocations reports. Every value is exposed through a get-only
 * property, so nothing changes after construction. Database file locations depend on
 * Build.IsDebug: debug builds use the running assembly's folder, and release builds use the
 * unversioned server application path. Four developer-API properties throw NotSupportedException
 * whenever they are read, so callers must not query them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CA.Core.ApplicationSettings;

namespace AcmConfig.ApplicationSettings
{
    /// <summary>
    /// Implements both IServerDefaultValues and IDiscoveryDefaultValues, so one instance can serve
    /// either interface with the same values.
    /// </summary>
    public class AcmServerDefaultValues : IServerDefaultValues, IDiscoveryDefaultValues
    {
        public AcmServerDefaultValues(ILocations locations)
        {
            // The friendly name comes from the host, so two servers installed with defaults report
            // different names.
            DefaultFriendlyName = Environment.MachineName;
            DefaultTelemetry = true;
            DefaultProxyExceptions = string.Empty;
            DefaultProxyHost = string.Empty;
            DefaultProxyPort = 80;
            DefaultProxyUsername = string.Empty;
            DefaultProxyPassword = string.Empty;
            DefaultProxyType = 2;
            DefaultRemotingBasePort = 55762;
            // Both size quotas are 1048576, which is 1024 × 1024, so reader arrays and serializer
            // object graphs are capped at about a million items each.
            RemotingReaderQuotasMaxArrayLength = 1048576;
            RemotingReaderQuotasMaxDepth = 200;
            RemotingSerializerMaxItemsInObjectGraph = 1048576;
            // The default of 14 backups sits inside the allowed range set by MinBackupCount (1)
            // and MaxBackupCount (30).
            DefaultBackupCount = 14;
            MaxBackupCount = 30;
            MinBackupCount = 1;
            FirmwareUpgradeBatchSize = 40;
            // The minimum firmware version is built from major "4" and minor "40", with the next
            // two parts left null and the last part given as a one-character string.
            MinimumDeviceFirmwareVersion = new CA.Core.SoftwareVersion("4", "40", null, null, '\0'.ToString(CultureInfo.InvariantCulture));
            // A plain List is returned through IList, so any code that holds this instance can add
            // or remove model names and every other reader will see the change.
            ObsoleteDeviceModelNames = new List<string>
            {
                "AXIS 205"
            };
            if (Build.IsDebug)
            {
                // The three .FDB database files sit directly beside the executing assembly in
                // debug builds.
                DefaultMainDatabasePath = Path.Combine(locations.ApplicationAssemblyDirectory, "ADM.FDB");
                DefaultLogDatabasePath = Path.Combine(locations.ApplicationAssemblyDirectory, "ADM_LOGS.FDB");
                DefaultRecordingDatabasePath = Path.Combine(locations.ApplicationAssemblyDirectory, "ADM_RECORDINGS.FDB");
                // For DEV REST service using ADM config file.
                string devDir = locations.ApplicationAssemblyDirectory.Replace(@"Adm\AdmService\bin\Debug", @"AdmRestService\src\DeviceManagerServer\bin\Debug");
                // String.Replace returns the path unchanged when the debug output segment is
                // absent, so ADM.DB and the backup folder then land in the assembly folder itself.
                DefaultDatabasePath = Path.Combine(devDir, "ADM.DB");
                DefaultDatabaseBackupDir = Path.Combine(devDir, "backup");
            }
            else
            {
                // Release builds keep every database under the unversioned path, so the files stay
                // in the same place across versions.
                DefaultMainDatabasePath = Path.Combine(locations.UnversionedServerApplicationPath, "ADM.FDB");
                DefaultLogDatabasePath = Path.Combine(locations.UnversionedServerApplicationPath, "ADM_LOGS.FDB");
                DefaultRecordingDatabasePath = Path.Combine(locations.UnversionedServerApplicationPath, "ADM_RECORDINGS.FDB");
                // For REST service using ADM config file.
                DefaultDatabasePath = Path.Combine(locations.UnversionedServerApplicationPath, "ADM.DB");
                DefaultDatabaseBackupDir = Path.Combine(locations.UnversionedServerApplicationPath, "backup");
            }
            DatabaseUserName = "SYSDBA";
            DatabasePassword = "masterkey";
            DatabaseServerType = 1;
            DefaultDailyDatabaseJobsHour = 00; // Midnight
            DefaultDailyDatabaseJobsMinute = 15; // 00:15
            // Device jobs start one hour after the daily database jobs, so the two schedules do
            // not overlap at the start.
            DefaultDailyDeviceJobsHour = 1; // 1 o'clock
            DefaultDailyDeviceJobsMinute = 15; // 01:15
            DefaultBonjourPort = 5353;
            DefaultUseSsdpDiscovery = true;
            DefaultUseBonjourDiscovery = true;
            DefaultUseWebServicesDiscovery = false;
            DefaultDiscoverAxisOnvifCameras = false;
            ErrorStatusRecheckInterval = TimeSpan.FromSeconds(30); // 30 seconds
            HttpStatusRecheckInterval = TimeSpan.FromSeconds(600); // 10 minutes
            MulticastRequestInterval = TimeSpan.FromSeconds(55); // 55 seconds
            SsdpServerSearchTarget = "urn:axis-com:service:AcmServerDiscovery:1"; // Service URN
            UseMpeg4ForOnvifDevices = false;
            DefaultReportPrefix = "AdmSystemReport";
        }
        public bool DefaultTelemetry { get; }
        public string DefaultFriendlyName { get; }
        public bool DefaultProxyBypass { get; }
        public string DefaultProxyExceptions { get; }
        public string DefaultProxyHost { get; }
        public int DefaultProxyPort { get; }
        public string DefaultProxyUsername { get; }
        public string DefaultProxyPassword { get; }
        public int DefaultProxyType { get; }
        public int DefaultRemotingBasePort { get; }
        /// <summary>
        /// These four members throw on every read rather than returning a value, so any caller that
        /// reads them must catch NotSupportedException.
        /// </summary>
        public bool DefaultUseMetadataExchange => throw new NotSupportedException("Application doesn't support any developer API");
        public bool DefaultUseSsl => throw new NotSupportedException("Application doesn't support any developer API");
        public bool DefaultUseWebServices => throw new NotSupportedException("Application doesn't support any developer API");
        public int DefaultWebServicePort => throw new NotSupportedException("Application doesn't support any developer API");
        public int RemotingReaderQuotasMaxArrayLength { get; }
        public int RemotingReaderQuotasMaxDepth { get; }
        public int RemotingSerializerMaxItemsInObjectGraph { get; }
        public int DefaultBackupCount { get; }
        public string DefaultDatabaseBackupDir { get; }
        public int DefaultDailyDatabaseJobsHour { get; }
        public int DefaultDailyDatabaseJobsMinute { get; }
        public int MaxBackupCount { get; }
        public int MinBackupCount { get; }
        public string DefaultDatabasePath { get; }
        public string DefaultMainDatabasePath { get; }
        public string DefaultLogDatabasePath { get; }
        public string DefaultRecordingDatabasePath { get; }
        public string DatabaseUserName { get; }
        public string DatabasePassword { get; }
        public int DatabaseServerType { get; }
        public int DefaultBonjourPort { get; }
        public bool DefaultUseSsdpDiscovery { get; }
        public bool DefaultUseBonjourDiscovery { get; }
        public bool DefaultUseWebServicesDiscovery { get; }
        public bool DefaultDiscoverAxisOnvifCameras { get; }
        public string SsdpServerSearchTarget { get; }
        public int FirmwareUpgradeBatchSize { get; }
        public CA.Core.SoftwareVersion MinimumDeviceFirmwareVersion { get; }
        public IList<string> ObsoleteDeviceModelNames { get; }
        public int DefaultDailyDeviceJobsHour { get; }
        public int DefaultDailyDeviceJobsMinute { get; }
        public TimeSpan ErrorStatusRecheckInterval { get; }
        public TimeSpan HttpStatusRecheckInterval { get; }
        public TimeSpan MulticastRequestInterval { get; }
        public bool UseMpeg4ForOnvifDevices { get; }
        public string DefaultReportPrefix { get; }
        public int DefaultRemotingTcpPortOffset { get; }
    }
}
