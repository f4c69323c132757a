/*
 * Holds one queued job: its delegate, progress tracker, identifiers and cancellation source.
 */
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.Service.Job;

public record JobContainer(string Identifier, Guid JobId, IJobProgress JobProgress, Func<IJobProgress, CancellationToken, ValueTask> Job, CancellationTokenSource TokenSource);
