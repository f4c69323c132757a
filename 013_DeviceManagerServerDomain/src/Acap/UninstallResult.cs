/*
 * Outcomes of an uninstall attempt; Ok is the zero, default value.
 */
namespace DeviceManagerServer.Domain.Acap;

public enum UninstallResult
{
    Ok,
    InvalidPackage,
    ApplicationNotFound,
    UnknownError,
    Timeout
}
