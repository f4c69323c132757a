/*
 * Tracks the state of one job: percent done, a partial or final result, and the first error
 * written. GetResult turns this state into a ProgressResult snapshot or throws.
 */
using DeviceManagerServer.Domain.Job;
using DeviceManagerServer.Service.Job.ErrorDescriber;
using System;

namespace DeviceManagerServer.Service.Job;

public class JobProgress : IJobProgress
{
    /// <summary>
    /// DateTime.MinValue marks "not yet completed"; only WriteResult sets a real time.
    /// </summary>
    private DateTime completedAt = DateTime.MinValue;
    private readonly DateTime startedAt = DateTime.Now;
    private object? untypedResult;
    private int progressPercent;
    private JobError? error;
    public JobErrorDescriber ErrorDescriber { get; } = new();

    private bool ErrorOccured => error != default(JobError);
    public bool IsFinished { get; private set; }

    /// <summary>
    /// Only the first error is kept, and later calls are ignored; unlike WriteResult, it leaves
    /// completedAt unset.
    /// </summary>
    public void WriteError(JobError jobError)
    {
        if (!ErrorOccured)
        {
            error = jobError;
            IsFinished = true;
        }
    }

    public void WriteProgress(int percent)
    {
        if (percent < 0 || percent > 100)
            throw new ArgumentOutOfRangeException(nameof(percent), "Percent must be between 0 and 100.");

        progressPercent = percent;
    }

    public void WriteResult<T>(T result)
    {
        if (ErrorOccured)
            throw new ArgumentException("Cannot write result when an error has occurred.");

        untypedResult = result;
        completedAt = DateTime.Now;
        IsFinished = true;
    }

    public void WritePartialResult<T>(T result)
    {
        if (ErrorOccured)
            throw new ArgumentException("Cannot write result when an error has occurred.");

        // Blocks overwriting a final result once WriteResult has run.
        if (completedAt != DateTime.MinValue)
            throw new InvalidOperationException("Cannot write partial result when job is complete");

        untypedResult = result;
    }

    public ProgressResult<T> GetResult<T>()
    {
        // A stored error takes priority over any result and is raised as JobFaultException.
        if (ErrorOccured && error != default)
        {
            throw new JobFaultException(error);
        }

        // No result yet, or a result written as null, reports an unfinished job with the last
        // written percent.
        if (untypedResult is null)
        {
            return new ProgressResult<T>(
                Completed: false,
                ProgressPercentage: progressPercent,
                StartedAt: startedAt,
                CompletedAt: null,
                Result: default!);
        }

        T result;
        if (untypedResult is T cast)
        {
            result = cast;
        }
        else
        {
            // Asking for a type the stored result does not match, for example string when an int
            // was written, throws.
            throw new InvalidOperationException("Result type does not match.");
        }

        if (completedAt != DateTime.MinValue)
        {
            // A completed job always reports 100 percent, whatever WriteProgress last set.
            return new ProgressResult<T>(
                Completed: true,
                ProgressPercentage: 100,
                StartedAt: startedAt,
                CompletedAt: completedAt,
                Result: result);
        }

        // A partial result, for example after WriteProgress(40) and WritePartialResult(x), reports
        // Completed false, 40 percent and x.
        return new ProgressResult<T>(
            Completed: false,
            ProgressPercentage: progressPercent,
            StartedAt: startedAt,
            CompletedAt: null,
            Result: result);
    }
}
