using System.Net;

namespace DeviceManagerServer.Domain.Job;

/// <summary>
/// Represents error information associated with a failed job.
/// </summary>
/// <remarks>
/// This type is designed to be logged and exposed via the public API.
/// It deliberately avoids leaking internal exception details or implementation
/// specifics and should only contain information that is safe and meaningful
/// to external consumers.
/// </remarks>
public record JobError
{
    /// <summary>
    /// A stable machine-readable identifier describing the nature of the error. This value is intended
    /// for programmatic consumption, such as client-side handling or automation, and should remain consistent across versions.
    /// </summary>
    public required string Code { get; init; }

    /// <summary>
    /// A human-readable explanation of the error. This information may be displayed to end users or
    /// operators and should be safe, non-sensitive, and free of internal implementation details. It is
    /// suitable for inclusion in audit logs and public API responses.
    /// </summary>
    public required string Description { get; init; }

    /// <summary>
    /// The HTTP status code associated with the error.
    /// This value is intended to reflect the most appropriate HTTP response category for the
    /// failure, such as 400 Bad Request or 404 Not Found. It may be used by API consumers to
    /// determine how the error should be handled or surfaced.
    /// </summary>
    public required HttpStatusCode StatusCode { get; init; }
}
