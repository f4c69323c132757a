namespace Admin.Configuration
{
    /// <summary>
    /// The server's stored settings, with defaults where a setting is unset.
    /// </summary>
    public interface IServerConfiguration
    {
        bool DeterminTelemetry();
        int DetermineBackupCount();
        string DetermineBackupDirectory();
        bool DetermineProxyBypassLocals();
        string DetermineProxyExceptions();
        string DetermineProxyHost();
        /// <summary>
        /// Null when no proxy port is set. MainWindowViewModel also stores null for a proxy port
        /// field it cannot parse.
        /// </summary>
        int? DetermineProxyPort();
        string DetermineProxyUsername();
        string DetermineProxyPassword();
        /// <summary>
        /// MainWindowViewModel casts this value to ProxyType, so stored values must match that
        /// enum.
        /// </summary>
        int DetermineProxyType();
        string DetermineServerFriendlyName();
        int DetermineServerPortNumber();
        bool DetermineUseMetadataExchange();
        bool DetermineUseSsl();
        bool DetermineUseWebServices();
        int DetermineWebServicePort();
    }
}
