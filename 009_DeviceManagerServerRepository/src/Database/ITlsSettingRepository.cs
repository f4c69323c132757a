using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Repository.Database;

public interface ITlsSettingRepository
{
    /// <summary>
    /// Get settings for TLS. Only one row will always exist and if not exists function will add standard settings.
    /// </summary>
    /// <returns>TLS setting</returns>
    TlsSettings GetSettings();

    /// <summary>
    /// Set which certificates that should be used in TLS sessions.
    /// </summary>
    /// <param name="tlsSettings"></param>
    /// <returns>true if successfull</returns>
    bool Update(TlsSettings tlsSettings);
}
