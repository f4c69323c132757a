/*
 * Wraps a follow-up task in a Lazy, so it starts when PostJobTask is first read and every later
 * read gets the same Task. A delegate that returns an unstarted task is rejected.
 */
namespace DeviceManagerServer.Service.Job;

public class PostJobSpecification
{
    private readonly Func<Task> postJobTask;
    private readonly Lazy<Task> postJobTaskInstance;

    public Task PostJobTask => postJobTaskInstance.Value;

    private PostJobSpecification(Func<Task> postJobTask)
    {
        this.postJobTask = postJobTask;
        postJobTaskInstance = new Lazy<Task>(Start);
    }

    public static PostJobSpecification Create(Func<Task> postJobTask)
    {
        return new PostJobSpecification(postJobTask);
    }

    public static PostJobSpecification Create(Action postJobAction)
    {
        return new PostJobSpecification(() => Task.Run(postJobAction));
    }

    private Task Start()
    {
        Task task = postJobTask();

        // A task built with the Task constructor stays Created and never runs, so awaiting it
        // would never finish.
        if (task.Status == TaskStatus.Created)
        {
            throw new TaskStatusException($"Task is in an invalid state: {task.Status}. " +
                                          "Do not create task with Task constructor, use Task.Run or async method instead.");
        }

        return task;
    }
}
