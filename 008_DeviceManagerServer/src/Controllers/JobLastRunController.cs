/*
 * Maps create, read, update and delete endpoints for job run records under api/job-last-run, keyed
 * by a string Key instead of an integer id. The routes have no type constraint, and a failed
 * insert is reported as a 409 conflict.
 */
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Database;

using Microsoft.AspNetCore.Http.HttpResults;

namespace DeviceManagerServer.Controllers
{
    public static class JobLastRunController
    {
        public static WebApplication RegisterJobLastRunApi(this WebApplication app)
        {
            RouteGroupBuilder group = app.MapGroup("api/job-last-run")
                .WithTags("Job Last Run");

            group.MapGet("", async (IJobLastRunRepository repository) =>
            {
                var items = await repository.GetAsync();

                return TypedResults.Ok(items);
            });

            // Without a constraint, any single path segment is accepted and passed to FindAsync as
            // the key.
            group.MapGet("/{id}", async Task<Results<Ok<JobLastRun>, NotFound>> (string id, IJobLastRunRepository repository) =>
            {
                var item = await repository.FindAsync(id);

                return item is not null ? TypedResults.Ok(item) : TypedResults.NotFound();
            });

            group.MapPost("", async Task<Results<Created<JobLastRun>, Conflict>> (JobLastRun item, IJobLastRunRepository repository) =>
            {
                var added = await repository.AddAsync(item);

                // A null from AddAsync becomes 409; on success the Location uses the Key from the
                // request.
                return added is null ? TypedResults.Conflict() : TypedResults.Created($"api/job-last-run/{item.Key}", item);
            });

            group.MapPut("/{id}", async Task<Results<NotFound, NoContent, BadRequest>> (string id, JobLastRun item, IJobLastRunRepository repository) =>
            {
                // The check uses ordinal, case-sensitive string equality, so a route id of "Job"
                // against a Key of "job" returns 400.
                if (id != item.Key)
                {
                    return TypedResults.BadRequest();
                }

                // Only the item is passed because its Key has just been shown to equal the route
                // id.
                var updated = await repository.UpdateAsync(item);

                return updated ? TypedResults.NoContent() : TypedResults.NotFound();
            });

            group.MapDelete("/{id}", async Task<Results<NoContent, NotFound>> (string id, IJobLastRunRepository repository) =>
            {
                var deleted = await repository.DeleteAsync(id);

                return deleted ? TypedResults.NoContent() : TypedResults.NotFound();
            });

            return app;
        }
    }
}
