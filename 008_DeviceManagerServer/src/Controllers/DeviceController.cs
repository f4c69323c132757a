/*
 * Registers minimal-API endpoints under api/devices that list, fetch, create, update and delete
 * devices, each handler taking an IDeviceRepository from dependency injection. POST encrypts the
 * username and password before handing the device to the repository. PUT checks that the route id
 * matches the body before updating. The tags of one device are served by the handler from
 * DeviceTagController. The app is returned so registrations can be chained.
 */
using DeviceManagerServer.Repository.Encryption;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Database;
using Microsoft.AspNetCore.Http.HttpResults;

namespace DeviceManagerServer.Controllers;

/// <summary>
/// Handle request to the device path
/// </summary>
public static class DeviceController
{
    public static WebApplication RegisterDeviceApi(this WebApplication app)
    {
        RouteGroupBuilder group = app.MapGroup("api/devices")
            .WithTags("Devices");

        group.MapGet("", async (string? macAddress, string? address, int? port, IDeviceRepository deviceRepository) =>
        {
            IEnumerable<Device> devices = await deviceRepository.GetAsync(macAddress,address,port, []);
            return TypedResults.Ok(devices);
        });

        // The :int constraint means a non-numeric id does not match this route at all, so it never
        // reaches the handler.
        group.MapGet("/{id:int}", async Task<Results<Ok<Device>, NotFound>> (int id, IDeviceRepository deviceRepository) =>
        {
            Device? device = await deviceRepository.FindAsync(id);

            return device is not null ? TypedResults.Ok(device) : TypedResults.NotFound();
        });

        group.MapPost("", async Task<Results<Created<Device>, BadRequest>> (Device value, IDeviceRepository deviceRepository, IStringEncryption encryptor) =>
        {
            // Stored encrypted, as UpdateAsync stores them and GetCredential reads them.
            value.DeviceUsername = value.DeviceUsername is null ? null : encryptor.Encrypt(value.DeviceUsername);
            value.DevicePassword = value.DevicePassword is null ? null : encryptor.Encrypt(value.DevicePassword);
            Device? device = await deviceRepository.AddAsync(value);
            // A null from AddAsync becomes a 400 response rather than a server error.
            if (device is null)
            {
                return TypedResults.BadRequest();
            }
            // The relative location uses the DeviceId returned by the repository, not the one sent
            // in the request.
            return TypedResults.Created($"api/devices/{device.DeviceId}", device);
        });

        group.MapPut("/{id:int}", async Task<Results<NotFound, NoContent, BadRequest>> (int id, Device value, IDeviceRepository deviceRepository) =>
        {
            // A mismatch is rejected before the repository is touched; for example, PUT
            // api/devices/3 with DeviceId 4 in the body gives 400.
            if (id != value.DeviceId)
            {
                return TypedResults.BadRequest();
            }

            bool updated = await deviceRepository.UpdateAsync(id, value);

            // UpdateAsync returning false is reported as 404.
            return updated ? TypedResults.NoContent() : TypedResults.NotFound();
        });

        group.MapDelete("/{id:int}", async Task<Results<NoContent, NotFound>> (int id, IDeviceRepository deviceRepository) =>
        {
            bool deleted = await deviceRepository.DeleteAsync(id);

            return deleted ? TypedResults.NoContent() : TypedResults.NotFound();
        });

        // Tags for one device are served at api/devices/{id}/device-tag.
        group.MapGet("/{id:int}/device-tag", DeviceTagController.GetDeviceTag);

        return app;
    }
}
