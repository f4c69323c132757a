/*
 * Exposes create, read, update and delete HTTP endpoints for device warranties under
 * api/device-warranty, with each handler getting IDeviceWarrantyRepository through dependency
 * injection and turning its result into a typed HTTP response. Warranties are keyed by DeviceId,
 * and both create and update go through the same AddOrUpdateAsync call, so the two differ only in
 * how they check input and which status they return.
 */
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Database;

using Microsoft.AspNetCore.Http.HttpResults;

namespace DeviceManagerServer.Controllers
{
    public static class DeviceWarrantyController
    {
        public static WebApplication RegisterDeviceWarrantyApi(this WebApplication app)
        {
            RouteGroupBuilder group = app.MapGroup("api/device-warranty")
                .WithTags("Device Warranty");

            group.MapGet("", GetAllDeviceWarranties);
            // The int route constraint means a non-numeric id segment does not match these routes
            // at all, so the handler is never reached for it.
            group.MapGet("/{id:int}", GetDeviceWarranty);
            group.MapPost("", CreateDeviceWarranty);
            group.MapPut("/{id:int}", UpdateDeviceWarranty);
            group.MapDelete("/{id:int}", DeleteDeviceWarranty);

            return app;
        }

        private static async Task<Ok<ICollection<DeviceWarranty>>> GetAllDeviceWarranties(IDeviceWarrantyRepository repository)
        {
            ICollection<DeviceWarranty> items = await repository.GetAsync();

            return TypedResults.Ok(items);
        }

        private static async Task<Results<Ok<DeviceWarranty>, NotFound>> GetDeviceWarranty(IDeviceWarrantyRepository repository, int id)
        {
            DeviceWarranty? item = await repository.FindAsync(id);

            return item is not null
                ? TypedResults.Ok(item)
                : TypedResults.NotFound();
        }

        private static async Task<Results<Created<DeviceWarranty>, BadRequest>> CreateDeviceWarranty(IDeviceWarrantyRepository repository, DeviceWarranty item)
        {
            // A body with no DeviceId is sent to the repository with key 0; a true result keeps
            // the item, and a false one makes result null, which is answered with 400.
            DeviceWarranty? result = await repository.AddOrUpdateAsync(item.DeviceId ?? 0, item) ? item : null;

            if (result is null)
            {
                return TypedResults.BadRequest();
            }

            // The Location header reuses DeviceId as the id segment, matching the GET /{id:int}
            // route.
            return TypedResults.Created($"api/device-warranty/{item.DeviceId}", item);
        }

        private static async Task<Results<NoContent, BadRequest, NotFound>> UpdateDeviceWarranty(IDeviceWarrantyRepository repository, int id, DeviceWarranty item)
        {
            // The route id and the body DeviceId must agree; a body with a null DeviceId never
            // equals an int id, so it also gets 400.
            if (id != item.DeviceId)
            {
                return TypedResults.BadRequest();
            }

            bool success = await repository.AddOrUpdateAsync(id, item);

            // Unlike create, a false result from AddOrUpdateAsync is reported here as 404 rather
            // than 400.
            return success
                ? TypedResults.NoContent()
                : TypedResults.NotFound();
        }

        private static async Task<Results<NoContent, NotFound>> DeleteDeviceWarranty(IDeviceWarrantyRepository repository, int id)
        {
            bool success = await repository.DeleteAsync(id);

            return success
                ? TypedResults.NoContent()
                : TypedResults.NotFound();
        }
    }
}
