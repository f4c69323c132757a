/*
 * Job lifecycle states; a default, zero-valued state reads as Queued.
 */
namespace DeviceManagerServer.Domain.Job;

public enum JobState
{
    Queued,
    Running,
    Completed,
    Faulted,
    Canceled
}
