// Stand-in for the maker's CA.Core library: IServerDefaultValues, written from 006 that implements it and the parts that read it.

namespace CA.Core.ApplicationSettings
{
    public interface IServerDefaultValues
    {
        bool DefaultTelemetry { get; }
        string DefaultFriendlyName { get; }
        bool DefaultProxyBypass { get; }
        string DefaultProxyExceptions { get; }
        string DefaultProxyHost { get; }
        int DefaultProxyPort { get; }
        string DefaultProxyUsername { get; }
        string DefaultProxyPassword { get; }
        int DefaultProxyType { get; }
        int DefaultRemotingBasePort { get; }
        bool DefaultUseMetadataExchange { get; }
        bool DefaultUseSsl { get; }
        bool DefaultUseWebServices { get; }
        int DefaultWebServicePort { get; }
        int DefaultBackupCount { get; }
        string DefaultDatabaseBackupDir { get; }
        int MaxBackupCount { get; }
        int MinBackupCount { get; }
        string DefaultDatabasePath { get; }
        string DefaultMainDatabasePath { get; }
        string DefaultLogDatabasePath { get; }
        string DefaultRecordingDatabasePath { get; }
        int FirmwareUpgradeBatchSize { get; }
    }
}
