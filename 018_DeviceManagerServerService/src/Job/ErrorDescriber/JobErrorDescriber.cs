/*
 * Builds the JobError values that jobs write to their progress when they fail. Each method returns
 * a new error with a fixed code string, a readable description and an HTTP status code.
 * FirmwareManagementService, for one, reaches these methods through the progress's ErrorDescriber.
 * The class holds no state, so every call yields a fresh object and any instance serves as well as
 * another.
 */
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Domain.Job;

namespace DeviceManagerServer.Service.Job.ErrorDescriber;

public class JobErrorDescriber
{
    /// <summary>
    /// Classed as 400 Bad Request, like the other errors here that describe the package's own
    /// content.
    /// </summary>
    public JobError ApplicationInvalidPackageError()
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "ApplicationInvalidPackageError",
            Description = "Application package is invalid",
            StatusCode = System.Net.HttpStatusCode.BadRequest
        };
    }

    public JobError ApplicationVerificationFailedError()
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "ApplicationVerificationFailedError",
            Description = "Application package failed verification",
            StatusCode = System.Net.HttpStatusCode.BadRequest
        };
    }

    /// <summary>
    /// One code covers two causes, an oversized package and too little device storage, so callers
    /// cannot tell them apart from the code alone.
    /// </summary>
    public JobError ApplicationFileTooLargeError()
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "ApplicationFileTooLargeError",
            Description =
                "Application package exceeds the maximum allowed size, or device storage is insufficient",
            StatusCode = System.Net.HttpStatusCode.BadRequest
        };
    }

    public JobError ApplicationNotCompatibleError()
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "ApplicationNotCompatibleError",
            Description = "The ACAP is not compatible with the device",
            StatusCode = System.Net.HttpStatusCode.BadRequest
        };
    }

    /// <summary>
    /// The only application error mapped to 500; no detail travels with it, so the description
    /// points to the device log.
    /// </summary>
    public JobError ApplicationUnknownError()
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "ApplicationUnknownError",
            Description = "An unknown error occurred during the ACAP operation, check device log for details",
            StatusCode = System.Net.HttpStatusCode.InternalServerError
        };
    }

    /// <summary>
    /// 409 Conflict, shared with ApplicationAlreadyExistsError: both report a clash with state
    /// already on the device.
    /// </summary>
    public JobError ApplicationUploadInProgressError()
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "ApplicationUploadInProgressError",
            Description = "Another ACAP upload is currently in progress on the device",
            StatusCode = System.Net.HttpStatusCode.Conflict
        };
    }

    /// <summary>
    /// Uses 401 Unauthorized, although the cause it describes is the user or group the package asks
    /// for, not the caller's credentials.
    /// </summary>
    public JobError ApplicationInsufficientPermissionsError()
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "ApplicationInsufficientPermissionsError",
            Description = "The ACAP package requires a user or group that is not allowed",
            StatusCode = System.Net.HttpStatusCode.Unauthorized
        };
    }

    public JobError ApplicationAlreadyExistsError()
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "ApplicationAlreadyExistsError",
            Description = "An ACAP with the same identity already exists on the device",
            StatusCode = System.Net.HttpStatusCode.Conflict
        };
    }

    public JobError ApplicationTimeoutError()
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "ApplicationTimeoutError",
            Description = "The ACAP operation timed out, check device log for details",
            StatusCode = System.Net.HttpStatusCode.RequestTimeout
        };
    }

    public JobError ApplicationUpgradeNotAllowedError()
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "ApplicationUpgradeNotAllowedError",
            Description =
                "The vendor ID of the package must be the same as the vendor ID of the ACAP it replaces",
            StatusCode = System.Net.HttpStatusCode.BadRequest
        };
    }

    public JobError ApplicationInvalidManifestOrConfError()
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "ApplicationInvalidManifestOrConfError",
            Description = "The ACAP manifest or configuration file is invalid",
            StatusCode = System.Net.HttpStatusCode.BadRequest
        };
    }

    public JobError ApplicationNotFoundError()
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "ApplicationNotFoundError",
            Description = "Application not found on the device",
            StatusCode = System.Net.HttpStatusCode.NotFound
        };
    }

    /// <summary>
    /// Catch-all with a caller-supplied description; the status defaults to 500 but can be
    /// overridden, e.g. GeneralJobError("x", HttpStatusCode.BadRequest) gives code GeneralJobError
    /// with status 400.
    /// </summary>
    public JobError GeneralJobError(string description,
        System.Net.HttpStatusCode httpStatusCode = System.Net.HttpStatusCode.InternalServerError)
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "GeneralJobError",
            Description = description,
            StatusCode = httpStatusCode
        };
    }

    public JobError DeviceNotFoundError(Uri uri)
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "DeviceNotFoundError",
            Description = $"No device found at {uri.Host}",
            StatusCode = System.Net.HttpStatusCode.NotFound
        };
    }

    /// <summary>
    /// Unlike DeviceNotFoundError, this means the device is missing from the inventory rather than
    /// absent at an address; FirmwareManagementService uses it when a repository lookup fails.
    /// </summary>
    public JobError DeviceNotAddedToInventoryError()
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "DeviceNotAddedToInventoryError",
            Description = "Device is not found in inventory",
            StatusCode = System.Net.HttpStatusCode.NotFound
        };
    }

    /// <summary>
    /// The DeviceId is interpolated through its ToString, so the text depends on how DeviceId
    /// formats itself.
    /// </summary>
    public JobError DeviceMissingCredentialsError(DeviceId device)
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "DeviceMissingCredentialsError",
            Description = $"{device} missing credentials in inventory, consider readding",
            StatusCode = System.Net.HttpStatusCode.NotFound
        };
    }


    public JobError NoSupportError(string ipAddress, string method)
    {
        return new JobError
        {
            Code = "NoSupportError",
            Description = $"Device at {ipAddress} does not support {method}",
            StatusCode = System.Net.HttpStatusCode.NotImplemented
        };
    }

    /// <summary>
    /// Like DeviceNotFoundError, only the host is shown, with the caller's message after a colon;
    /// the status defaults to 500, but FirmwareManagementService passes the exception's code.
    /// </summary>
    public JobError DeviceCommunicationError(Uri uri, string errorMessage,
        System.Net.HttpStatusCode httpStatusCode = System.Net.HttpStatusCode.InternalServerError)
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "DeviceCommunicationError",
            Description = $"Failed to communicate with device at {uri.Host}: {errorMessage}",
            StatusCode = httpStatusCode
        };
    }

    /// <summary>
    /// Takes the address as a plain string, unlike the Uri-based errors, and always reports 500.
    /// </summary>
    public JobError UnexpectedDeviceResponseError(string ipAddress, string errorMessage)
    {
        return new DeviceManagerServer.Domain.Job.JobError
        {
            Code = "UnexpectedDeviceResponseError",
            Description = $"Received an unexpected response from device at {ipAddress}: {errorMessage}",
            StatusCode = System.Net.HttpStatusCode.InternalServerError
        };
    }

    public JobError CertificateAuthorityError(string description)
    {
        return new JobError
        {
            Code = "CertificateAuthorityError",
            Description = description,
            StatusCode = System.Net.HttpStatusCode.InternalServerError
        };
    }

    /// <summary>
    /// Argument order matters: macaddress is the value supplied by the caller and
    /// basicPropertiesMacaddress the value read from the device, so swapping them inverts the
    /// message.
    /// </summary>
    public JobError MacaddressMismatchError(Uri connectInfoUri, string macaddress, string basicPropertiesMacaddress)
    {
        return new JobError
        {
            Code = "MacaddressMismatchError",
            Description = $"The provided MAC address {macaddress} does not match the" +
                          $" device's MAC address {basicPropertiesMacaddress} at {connectInfoUri.Host}",
            StatusCode = System.Net.HttpStatusCode.BadRequest
        };
    }

    public JobError DeviceAlreadyExistsError(string macaddress)
    {
        return new JobError
        {
            Code = "DeviceAlreadyExistsError",
            Description = $"A device with MAC address {macaddress} already exists in inventory",
            StatusCode = System.Net.HttpStatusCode.Conflict
        };
    }
}
