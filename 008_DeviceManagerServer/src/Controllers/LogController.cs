/*
 * Maps log endpoints under /api/logs onto an ILogRepository. They list all logs or those within a
 * date range, fetch or delete by integer id, and add logs singly or as a batch. Each handler
 * checks its input, calls one or two repository methods and converts the outcome into a typed HTTP
 * result.
 */
using DeviceManagerServer.Models;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Database;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.OpenApi;

namespace DeviceManagerServer.Controllers;

public static class LogController
{
	public static WebApplication RegisterLogApi(this WebApplication app)
	{
		RouteGroupBuilder api = app.MapGroup("/api/logs")
			.WithTags("Logs");

		api.MapGet("", async Task<Results<Ok<ICollection<LogObject>>, BadRequest<string>>> (DateTime? startDate, DateTime? endDate, ILogRepository logRepository) =>
		{
			// Without a start date, the whole log is returned and any endDate is ignored.
			if (startDate is null)
			{
				ICollection<LogObject> log = await logRepository.GetLogsAsync();
				return TypedResults.Ok(log);
			}

			// When only startDate is given, the range ends at the current local time. For example,
			// a 09:00 start with the request made at 10:30 covers 09:00 to 10:30.
			endDate ??= DateTime.Now;

			// Equal start and end dates pass this check; only an end before the start is rejected.
			if (endDate < startDate.Value)
			{
				return TypedResults.BadRequest("End date must be greater than or equal to start date.");
			}

			ICollection<LogObject> result = await logRepository.GetLogsWithinDatesAsync(startDate.Value, endDate.Value);
			return TypedResults.Ok(result);
		});

		api.MapGet("/{id:int}", async Task<Results<Ok<LogObject>, NotFound>> (int id, ILogRepository logRepository) =>
		{
			LogObject? log = await logRepository.GetLogAsync(id);
			if (log is null)
			{
				return TypedResults.NotFound();
			}

			return TypedResults.Ok(log);
		});

		api.MapPost("", async Task<Results<Created<LogObject>, BadRequest>> (LogObject log, ILogRepository logRepository) =>
		{
			if (log is null)
			{
				return TypedResults.BadRequest();
			}
			LogObject addedLog = await logRepository.AddLogAsync(log);

			return TypedResults.Created($"api/logs/{addedLog.LogId}", addedLog);
		});

		api.MapPost("/batch", async Task<Results<NoContent, BadRequest>> (ICollection<LogObject> log, ILogRepository logRepository) =>
		{
			if (log is null)
			{
				return TypedResults.BadRequest();
			}

			await logRepository.AddRangeOfLogsAsync(log);

			// A batch insert returns no ids, so the response is 204 rather than 201 with a
			// location.
			return TypedResults.NoContent();
		});

		api.MapDelete("{id:int}", async Task<Results<NoContent, NotFound>> (int id, ILogRepository logRepository) =>
		{
			// The log is loaded first so that a missing id yields 404 and DeleteLogAsync receives
			// the entity rather than the id.
			LogObject? log = await logRepository.GetLogAsync(id);
			if (log is null)
			{
				return TypedResults.NotFound();
			}

			await logRepository.DeleteLogAsync(log);
			return TypedResults.NoContent();
		});

		return app;
	}
}
