/*
 * Runs jobs split into containers. QueueJob wraps each specification in a JobContainer; the
 * containers share one job id and one cancellation source, and each is enqueued with one semaphore
 * release. Workers call DequeueAsync, which moves a container into the running set. Once all
 * containers finish, TryMarkJobCompleted moves the job into a shared memory cache for a day, and
 * ExecutePostJobTaskAsync runs the optional follow-up task once. GetJobResult looks in the queue,
 * then the cache, then the running set.
 */
using System.Collections.Concurrent;
using DeviceManagerServer.Domain.Job;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace DeviceManagerServer.Service.Job;

public class JobService(ILogger<JobService> logger) : IJobService, IDisposable
{
    /// <summary>
    /// Containers waiting for a worker; several may share one job id.
    /// </summary>
    private readonly ConcurrentQueue<JobContainer>
        jobContainerQueue = new();

    /// <summary>
    /// Dequeued containers grouped by job id; a job's entry is removed once it is cached as
    /// completed.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, ConcurrentBag<JobContainer>>
        runningOrCompletedJobs = new();

    /// <summary>
    /// Follow-up tasks keyed by job id; ExecutePostJobTaskAsync removes an entry when it runs it,
    /// so each runs at most once there.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, PostJobSpecification>
        postJobTasks = new();

    /// <summary>
    /// Taken while a container moves from the queue to the running jobs, while a job moves on to the
    /// memory cache, and while a job is looked up, so a lookup finds the job in one of the three.
    /// </summary>
    private readonly Lock jobStoreLock = new();

    /// <summary>
    /// Counts queued containers so DequeueAsync waits instead of polling; it has no ceiling of its
    /// own, so every queued container gets its release.
    /// </summary>
    private readonly SemaphoreSlim
        semaphoreSlim = new(0);

    /// <summary>
    /// Static, so every JobService instance shares this cache; each entry written here has size 1,
    /// so the SizeLimit of 1000 counts completed jobs.
    /// </summary>
    private static readonly JobMemoryCache MemoryCache = new(
        new OptionsWrapper<MemoryCacheOptions>(new MemoryCacheOptions
        {
            CompactionPercentage = 0.75,
            SizeLimit = 1000
        })
    );

    public Guid QueueJob(IEnumerable<JobSpecification> jobSpecs, PostJobSpecification? postJobTask = null)
    {
        Guid jobId = Guid.NewGuid();
        // Shared by every container of the job, so cancelling through any one container cancels
        // them all.
        CancellationTokenSource
            tokenSource = new();

        var specs = jobSpecs
            .Select(s => new JobContainer(s.Identifier, jobId, new JobProgress(), s.Job, tokenSource))
            .ToList();

        foreach (JobContainer container in specs)
        {
            jobContainerQueue.Enqueue(container);
        }

        if (postJobTask != null)
        {
            postJobTasks.AddOrUpdate(jobId, _ => postJobTask, (_, _) => postJobTask);
        }

        try
        {
            // One release per container; an empty spec list releases nothing and is recorded as
            // completed at once, with no results.
            if (specs.Count > 0)
            {
                semaphoreSlim.Release(specs.Count);
            }
            else
            {
                // The empty bag lets TryMarkJobCompleted find the id, and All over an empty bag is
                // true.
                runningOrCompletedJobs.TryAdd(jobId, []);
                TryMarkJobCompleted(jobId);
            }
        }
        catch (SemaphoreFullException)
        {
            // Ignore SemaphoreFullException, as it indicates the release count exceeds the maximum allowed value of
            // int.MaxValue pending releases.
            // NOSONAR - Suppress warning about swallowing SemaphoreFullException
        }

        return jobId;
    }

    public async Task<JobContainer> DequeueAsync(CancellationToken ct)
    {
        // A cancelled ct throws here before any container is taken.
        await semaphoreSlim.WaitAsync(ct);
        lock (jobStoreLock)
        {
            if (jobContainerQueue.TryDequeue(out JobContainer? queuedJob))
            {
                runningOrCompletedJobs.AddOrUpdate(queuedJob.JobId,
                    _ => new ConcurrentBag<JobContainer> { queuedJob },
                    (_, container) =>
                    {
                        container.Add(queuedJob);
                        return container;
                    });

                return queuedJob;
            }
        }

        throw new ArgumentException("No job available to dequeue.");
    }

    public async Task CancelJobAsync(Guid jobId)
    {
        // Any container will do, since they share one token source; TryPeek fails on an empty bag
        // and falls through to the queue check.
        if (runningOrCompletedJobs.TryGetValue(jobId, out ConcurrentBag<JobContainer>? jobContainers)
            && jobContainers.TryPeek(out JobContainer? jobContainer))
        {
            await jobContainer.TokenSource.CancelAsync();
        }
        else if (jobContainerQueue.Any(j => j.JobId == jobId))
        {
            // The container stays queued, and GetJobResult then reports it as Canceled.
            await jobContainerQueue.First(j => j.JobId == jobId).TokenSource.CancelAsync();
        }
        else
        {
            // A job already moved to the memory cache is in neither store, so cancelling a
            // completed job throws here.
            throw new ArgumentOutOfRangeException(nameof(jobId), $"Job with id {jobId} does not exist.");
        }
    }

    public async Task ExecutePostJobTaskAsync(Guid jobId)
    {
        bool queueContainsJob = jobContainerQueue.Any(j => j.JobId == jobId);
        bool runningOrCompletedContainsId = runningOrCompletedJobs.TryGetValue(jobId,
            out ConcurrentBag<JobContainer>? jobs);

        // A job already moved to the cache also returns here, so the follow-up must run before
        // TryMarkJobCompleted succeeds.
        if (queueContainsJob || !runningOrCompletedContainsId || jobs == null
            || jobs.Any(j => !j.JobProgress.IsFinished))
        {
            return;
        }

        // Only execute the post job task if the job itself is done.
        if (postJobTasks.TryRemove(jobId, out PostJobSpecification? postJobTask))
        {
            // TryRemove lets only one concurrent caller reach this await.
            await postJobTask.PostJobTask;
        }
    }

    public bool TryMarkJobCompleted(Guid jobId)
    {
        lock (jobStoreLock)
        {
            if (!runningOrCompletedJobs.TryGetValue(jobId, out ConcurrentBag<JobContainer>? jobContainers))
            {
                return false;
            }

            // A job is completed only when none of its containers is still queued and every dequeued
            // one reports finished; cached entries live for one day.
            bool result = !jobContainerQueue.Any(j => j.JobId == jobId)
                && jobContainers?.All(j => j.JobProgress.IsFinished) == true;
            if (result)
            {
                // Disposing the entry commits it; the stored value is the same bag that
                // GetJobResult later reads.
                using (ICacheEntry cache = MemoryCache.CreateEntry(jobId))
                {
                    cache.Value = jobContainers;
                    cache.Size = 1;
                    cache.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(1);
                }

                runningOrCompletedJobs.Remove(jobId, out _);
            }

            return result;
        }
    }

    public ICollection<JobResult<T>> GetJobResult<T>(Guid jobId)
    {
        lock (jobStoreLock)
        {
            // While any container of the job is still queued, one placeholder result stands for
            // the whole job.
            if (jobContainerQueue.Any(j => j.JobId == jobId))
            {
                JobContainer? container = jobContainerQueue.FirstOrDefault(j => j.JobId == jobId);
                if (container != null && container.TokenSource.IsCancellationRequested)
                {
                    return
                    [
                        new JobResult<T>(JobState.Canceled, "N/A", 0, null, null, default, null)
                    ];
                }

                return
                [
                    new JobResult<T>(JobState.Queued, "N/A", 0, null, null, default, null)
                ];
            }

            // A completed job can also be evicted after a day or by compaction, and is then
            // reported below as not existing.
            if (MemoryCache.TryGetValue(jobId, out ConcurrentBag<JobContainer>? memoryCacheResult)
                && memoryCacheResult != null)
            {
                return AggregateResultList<T>(memoryCacheResult).ToList();
            }

            if (!runningOrCompletedJobs.TryGetValue(jobId, out ConcurrentBag<JobContainer>? runningJobs))
            {
                throw new ArgumentOutOfRangeException(nameof(jobId), $"Job with id {jobId} does not exist.");
            }

            // One cancelled container makes the whole running job report a single Canceled result.
            if (runningJobs.Any(j => j.TokenSource.IsCancellationRequested))
            {
                return
                [
                    new JobResult<T>(JobState.Canceled, "N/A", 0, null, null, default, null)
                ];
            }

            return AggregateResultList<T>(runningJobs).ToList();
        }
    }

    /// <summary>
    /// Turns each container into one result; evaluation is deferred, and both callers run ToList
    /// inside the lock. A JobFaultException becomes Faulted with its JobError and 0 percent.
    /// </summary>
    private IEnumerable<JobResult<T>> AggregateResultList<T>(ConcurrentBag<JobContainer> finishedBag)
    {
        return finishedBag.Select(jobContainer =>
        {
            try
            {
                ProgressResult<T> progress = jobContainer.JobProgress.GetResult<T>();
                // For example, Completed false at 40 percent gives Running at 40.
                return new JobResult<T>(progress.Completed ? JobState.Completed : JobState.Running,
                    jobContainer.Identifier, progress.ProgressPercentage, progress.StartedAt, progress.CompletedAt,
                    progress.Result, null);
            }
            catch (JobFaultException jfe)
            {
                LoggingExtensions.LogExpectedJobError(logger, $"{typeof(T)}", jfe.Message);
                return new JobResult<T>(JobState.Faulted, jobContainer.Identifier, 0, null, null, default,
                    jfe.JobError);
            }
        });
    }

    public void Dispose()
    {
        // Only the semaphore is disposed; the static cache and the token sources are left as they
        // are.
        semaphoreSlim.Dispose();
        GC.SuppressFinalize(this);
    }
}
