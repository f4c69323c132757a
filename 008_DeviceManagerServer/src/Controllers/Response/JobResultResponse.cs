/*
 * Reports a job's state, identifier, progress and timing, its typed result if any, and optional
 * problem details.
 */
using System;
using Microsoft.AspNetCore.Mvc;

namespace DeviceManagerServer.Controllers.Response
{
    public record JobResultResponse<T>(
        string State,
        string Identifier,
        int Progress,
        DateTime? StartedAt,
        DateTime? CompletedAt,
        T? Result,
        ProblemDetails? Problems
    );
}
