/*
 * Thrown by PostJobSpecification when its delegate returns a task that was never started.
 */
namespace DeviceManagerServer.Service.Job;

public class TaskStatusException: Exception
{
   public TaskStatusException(string message): base(message) {}
}
