using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Repository.Database;

public interface IDot1XSettingRepository
{
    /// <summary>
    /// Get settings for 802.1X. Only one row will always exist and if not exists function will add standard settings.
    /// </summary>
    /// <returns>Dot1X setting</returns>
    Dot1XSettings GetSettings();

    /// <summary>
    /// Set which certificates that should be used in TLS sessions.
    /// </summary>
    /// <param name="settings"></param>
    /// <returns>true if successfull</returns>
    bool Update(Dot1XSettings settings);
}
