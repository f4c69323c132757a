/*
 * Maps the alarm HTTP endpoints under the "api/alarm" group. Each handler gets an IAlarmRepository
 * from the request services and turns the repository's answer into a typed HTTP result. A null or
 * false answer becomes 400 on the create paths and 404 on the lookup, update and delete paths.
 */
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Database;
using Microsoft.AspNetCore.Http.HttpResults;

namespace DeviceManagerServer.Controllers;

public static class AlarmController
{
    /// <summary>
    /// Returns the same application so registration calls can be chained at startup.
    /// </summary>
    public static WebApplication RegisterAlarmApi(this WebApplication app)
    {
        var alarmApi = app.MapGroup("api/alarm")
            .WithTags("Alarms");

        alarmApi.MapGet("", async (IAlarmRepository alarmRepository) =>
        {
            var list = await alarmRepository.GetAsync();

            return TypedResults.Ok(list);
        });

        // The guid route constraint means a non-guid id does not match this route at all, so it
        // never reaches the handler.
        alarmApi.MapGet("/{id:guid}", async Task<Results<Ok<Alarm>, NotFound>> (Guid id, IAlarmRepository alarmRepository) =>
        {
            var alarm = await alarmRepository.FindAsync(id);
            return alarm is not null ? TypedResults.Ok(alarm) : TypedResults.NotFound();
        });

        alarmApi.MapPost("", async Task<Results<Created<Alarm>, BadRequest>> (Alarm value, IAlarmRepository alarmRepository) =>
        {
            var alarm = await alarmRepository.AddAsync(value);

            if (alarm == null)
                return TypedResults.BadRequest();

            // The location header points at the single-alarm GET route, using the id of the stored
            // alarm the repository returned.
            return TypedResults.Created($"api/alarm/{alarm.AlarmId}", alarm);
        });

        alarmApi.MapPost("/batch", async Task<Results<NoContent, BadRequest>> (ICollection<Alarm> value, IAlarmRepository alarmRepository) =>
        {
            var success = await alarmRepository.AddRangeAsync(value);

            if (!success)
                return TypedResults.BadRequest();

            return TypedResults.NoContent();
        });

        alarmApi.MapPut("/{id:guid}", async Task<Results<NotFound, NoContent, BadRequest>> (Guid id, Alarm value, IAlarmRepository alarmRepository) =>
        {
            // Rejects a body whose id disagrees with the route id, so an update can never change a
            // different alarm than the one the URL names.
            if (id != value.AlarmId)
            {
                return TypedResults.BadRequest();
            }

            var success = await alarmRepository.UpdateAsync(id, value);
            return success ? TypedResults.NoContent() : TypedResults.NotFound();
        });

        alarmApi.MapDelete("/{id:guid}", async Task<Results<NoContent, NotFound>> (Guid id, IAlarmRepository alarmRepository) =>
        {
            var success = await alarmRepository.DeleteAsync(id);
            return success ? TypedResults.NoContent() : TypedResults.NotFound();
        });

        return app;
    }
}
