/*
 * Declares the sink jobs report into: percentage progress, errors built with ErrorDescriber, and
 * partial or final results, plus IsFinished and GetResult for reading the outcome.
 */
using DeviceManagerServer.Domain.Job;
using DeviceManagerServer.Service.Job.ErrorDescriber;

namespace DeviceManagerServer.Service.Job;

public interface IJobProgress
{
    public JobErrorDescriber ErrorDescriber { get; }
    bool IsFinished { get; }
    void WriteProgress(int percent);
    void WriteError(JobError jobError);
    void WriteResult<T>(T result);
    void WritePartialResult<T>(T result);
    ProgressResult<T> GetResult<T>();
}
