/*
 * Maps trigger capability endpoints under api/trigger-capabilities for reading, adding, updating
 * and deleting a single record by integer id. The id used in every route and in the Location
 * header is the record's DeviceId, so each capability is addressed by its device. A null or false
 * result from the repository becomes 400 or 404.
 */
using Microsoft.AspNetCore.Http.HttpResults;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers;

public static class TriggerCapabilitiesController
{
    public static WebApplication RegisterTriggerCapabilitiesApi(this WebApplication app)
    {

        RouteGroupBuilder group = app
            .MapGroup("api/trigger-capabilities")
            .WithTags("Trigger Capabilities");

        // Get the TriggerCapabilities object matching the given id
        group.MapGet("/{id:int}", async Task<Results<Ok<TriggerCapability>, NotFound>>
            (int id, ITriggerCapabilitiesRepository repository) => {
            // A null result from the repository means no record for that id and is answered with
            // 404.
            TriggerCapability? triggerCapabilities = await repository.FindAsync(id);
            if (triggerCapabilities is null)
            {
                return TypedResults.NotFound();
            }
            return TypedResults.Ok(triggerCapabilities);
        });

        // Add a new TriggerCapabilities to the database
        group.MapPost("", async Task<Results<Created<TriggerCapability>, BadRequest>>
            (TriggerCapability value, ITriggerCapabilitiesRepository repository) => {

            // The repository signals a failed insert by returning null, which is answered with 400
            // instead of a created result.
            TriggerCapability? triggerCapability = await repository.AddAsync(value);
            if (triggerCapability is null)
            {
                return TypedResults.BadRequest();
            }
            // The Location uses DeviceId, matching the id the GET, PUT and DELETE routes expect.
            return TypedResults.Created($"api/trigger-capabilities/{triggerCapability.DeviceId}", triggerCapability);
        });

        // Update a TriggerCapabilities
        group.MapPut("/{id:int}", async Task<Results<NotFound, NoContent, BadRequest>>
            (int id, TriggerCapability value, ITriggerCapabilitiesRepository repository) => {

            // The route id must equal the DeviceId in the body; otherwise 400 before any database
            // work.
            if (id != value.DeviceId)
            {
                return TypedResults.BadRequest();
            }

            // Unlike the other controllers, the id is passed to UpdateAsync along with the value.
            bool isChanged = await repository.UpdateAsync(id, value);
            return isChanged ? TypedResults.NoContent() : TypedResults.NotFound();
        });

        // Delete a TriggerCapabilities 
        group.MapDelete("/{id:int}", async Task<Results<NoContent, NotFound>>
            (int id, ITriggerCapabilitiesRepository repository) =>
            {
                bool isChanged = await repository.DeleteAsync(id);
                return isChanged ? TypedResults.NoContent() : TypedResults.NotFound();
            });

        return app;
    }
}
