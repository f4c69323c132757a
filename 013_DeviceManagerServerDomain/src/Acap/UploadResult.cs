/*
 * Outcomes of an upload attempt; Ok is the zero value, so an unset or default result reads as
 * success.
 */
namespace DeviceManagerServer.Domain.Acap;

public enum UploadResult
{
    Ok,
    InvalidPackage,
    MissingSignature,
    TooLarge,
    NotCompatible,
    UnknownError,
    OtherUploadInProgress,
    InvalidPermissions,
    AlreadyExists,
    Timeout,
    UpgradeNotAllowed,
    InvalidManifestOrConf
}
