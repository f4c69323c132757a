/*
 * Maps create and update endpoints for stored devices onto IDeviceRepository, converting
 * DeviceRequest bodies with ToDevice and answering in DeviceResponse form.
 */
using DeviceManagerServer.Controllers.Request;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Controllers.Response;
using Microsoft.AspNetCore.Http.HttpResults;

namespace DeviceManagerServer.Controllers;

public static class DeviceDbController
{
    public static RouteGroupBuilder RegisterDeviceDbApi(this RouteGroupBuilder routeBuilder)
    {
        var deviceGroup = routeBuilder.MapGroup("devices").WithTags("DeviceDb");

        deviceGroup.MapPost("", async Task<Results<Created<DeviceResponse>, BadRequest>> (DeviceRequest value, IDeviceRepository deviceRepository, LinkGenerator linkGenerator) =>
            {
                // A null from AddAsync becomes 400; otherwise Location points to the GetDeviceById
                // route using the stored DeviceId.
                var device = await deviceRepository.AddAsync(value.ToDevice());

                if (device is null)
                {
                    return TypedResults.BadRequest();
                }

                var location = linkGenerator.GetPathByRouteValues("GetDeviceById", new { Id = device.DeviceId })
                               ?? "";

                return TypedResults.Created(location, device.ToDeviceResponse());
            });

        deviceGroup.MapPut("/{id:int}", async Task<Results<NotFound, NoContent, BadRequest>> (int id, DeviceRequest value, IDeviceRepository deviceRepository) =>
            {
                // The path id and body DeviceId must agree: PUT /devices/7 with DeviceId 8 gets
                // 400 before the repository is touched.
                if (id != value.DeviceId)
                {
                    return TypedResults.BadRequest();
                }

                var result = await deviceRepository.UpdateAsync(id, value.ToDevice());

                // The bool from UpdateAsync picks the status: true gives 204 with no body, false
                // gives 404.
                return result
                    ? TypedResults.NoContent()
                    : TypedResults.NotFound();
            });

        return routeBuilder;
    }
}
