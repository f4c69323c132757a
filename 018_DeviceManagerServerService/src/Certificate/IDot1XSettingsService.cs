/*
 * Declares reading and updating 802.1X settings; the update reports its outcome as an ErrorInfo.
 */
using DeviceManagerServer.Domain.Certificate;
using DeviceManagerServer.Service.ErrorManagement;

namespace DeviceManagerServer.Service.Certificate;

public interface IDot1XSettingsService
{
    Dot1XSettings GetSettings();
    ErrorInfo Update(Dot1XSettings settings);
}
