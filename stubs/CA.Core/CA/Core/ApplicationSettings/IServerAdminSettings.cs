// Stand-in for the maker's CA.Core library: IServerAdminSettings, written from 006 that implements it and 012 that reads it (null: not set).
namespace CA.Core.ApplicationSettings
{
    public interface IServerAdminSettings
    {
        bool? GetTelemetry();
        int? GetBackupCount();
        string GetBackupDirectory();
        bool? GetProxyBypassLocals();
        string GetProxyExceptions();
        string GetProxyHost();
        int? GetProxyPort();
        string GetProxyUsername();
        string GetProxyPassword();
        int? GetProxyType();
        string GetServerFriendlyName();
        bool? GetUseMetadataExchange();
        bool? GetUseSsl();
        bool? GetUseWebServices();
        int? GetWebServicePort();
        int? GetNumberOfParallelUpgradeJobs();
    }
}
