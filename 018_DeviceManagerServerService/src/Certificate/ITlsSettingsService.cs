/*
 * Declares reading and updating TLS settings; the update reports its outcome as an ErrorInfo.
 */
using DeviceManagerServer.Domain.Certificate;
using DeviceManagerServer.Service.ErrorManagement;

namespace DeviceManagerServer.Service.Certificate;

public interface ITlsSettingsService
{
    TlsSettings GetSettings();
    ErrorInfo Update(TlsSettings settings);
}
