/*
 * Runs a hosted worker loop that takes one queued job at a time from the shared IJobService and
 * runs its delegate with the job's progress object. If the delegate returns normally, it asks the
 * service to run that job's post-job task. Several instances can pull from the same queue side by
 * side.
 */
using DeviceManagerServer.Domain.Device;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Net;

namespace DeviceManagerServer.Service.Job;

public class BackgroundJobConsumer : BackgroundService
{
    private readonly IJobService jobService;
    private readonly ILogger<BackgroundJobConsumer> logger;

    public BackgroundJobConsumer(IJobService jobService, ILogger<BackgroundJobConsumer> logger)
    {
        this.jobService = jobService;
        this.logger = logger;
    }
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            JobContainer job = await jobService.DequeueAsync(stoppingToken);

            if (job.Job is null)
            {
                // An empty container means nothing was dequeued, and the short pause keeps the
                // loop from spinning while the queue is idle.
                await Task.Delay(50, stoppingToken);
                continue;
            }


            try
            {
                // The linked token lets either host shutdown or the job's own token source cancel
                // the running job.
                using var combinedCts = CancellationTokenSource.CreateLinkedTokenSource(stoppingToken, job.TokenSource.Token);
                await job.Job(job.JobProgress, combinedCts.Token);
                // Reached only when the job delegate finished without throwing.
                await jobService.ExecutePostJobTaskAsync(job.JobId);
            }
            catch (OperationCanceledException)
            {
                // Ignore cancellation
            }
            catch (TaskStatusException f)
            {
                logger.LogPostJobTaskCreatedIncorrectly();
                job.JobProgress.WriteError(job.JobProgress.ErrorDescriber.GeneralJobError(f.Message, HttpStatusCode.InternalServerError));
            }
            catch (Exception ex)
            {
                logger.LogSomethingWentWrong(ex, $"{nameof(BackgroundJobConsumer)}.{nameof(ExecuteAsync)}");
                // Recording the failure on the progress object lets anyone polling the job see it;
                // JobProgress keeps only the first error written.
                job.JobProgress.WriteError(job.JobProgress.ErrorDescriber.GeneralJobError(ex.Message, HttpStatusCode.InternalServerError));
            }
            finally
            {
                // Runs on success, cancellation and failure alike, so every job that was run gets
                // marked completed.
                jobService.TryMarkJobCompleted(job.JobId);
            }
        }
    }
}
