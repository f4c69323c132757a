using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Controllers.Dtos;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Repository.Exceptions;
using Microsoft.AspNetCore.Http.HttpResults;

namespace DeviceManagerServer.Controllers;

public static class DeviceTagController
{
    /// <summary>
    /// Registers the api endpoint for device-tags.
    /// </summary>
    /// <param name="app">The web application to register the api at.</param>
    /// <returns>The same web app that device-tags are registered to.</returns>
    public static WebApplication RegisterDeviceTagApi(this WebApplication app)
    {
        RouteGroupBuilder group = app.MapGroup("api/device-tag")
            .WithTags("Device Tag");

        // Returns an empty list rather than 404 when no tags exist.
        group.MapGet("",
            async Task<Ok<IEnumerable<DeviceTagDto>>>
                (IDeviceTagRepository deviceTagRepository) =>
            {
                var deviceTags = await deviceTagRepository.GetAllAsync();
                return TypedResults.Ok(deviceTags.Select(DeviceTagDto.FromEntity));
            }).WithSummary("Get all device-tags")
            .WithDescription(
                "Get all device-tags including the name of the tag and a list of device-ids for each device-tag");
        

        group.MapGet("/{id:int}", GetTagAsync).WithSummary("Get a device-tag")
            .WithDescription(
                "Get data for a device-tag including name of the tag and a list of device-ids. Use device-tag-id as parameter.");

        group.MapPost("", AddAsync).WithSummary("Add a new device-tag").
            WithDescription(
                "In the request body provide the name of the tag and a list of device-ids. The value id in the "
                + "request body is ignored since the device-tag-id will be automatically be assigned by the system.");

        group.MapPut("/{id:int}", UpdateTagAsync).WithSummary("Update an existing device-tag").
            WithDescription(
                "The value id in the request body and the query parameter should be assigned the device-tag-id to "
                + "be updated, they must be equal. In the request body also provide the name that the tag should have "
                + "after the update as well as the the list of device-ids that it should be associated with after "
                + "the update.");

        group.MapDelete("/{id:int}", async Task<Results<NoContent, NotFound>> (int id, IDeviceTagRepository deviceTagRepository) =>
        {
            bool deleted = await deviceTagRepository.DeleteAsync(id);

            return deleted ? TypedResults.NoContent() : TypedResults.NotFound();
        }).WithSummary("Remove a device-tag").WithDescription("Use device-tag-id as parameter to remove the corresponding device tag.");

        return app;
    }

    /// <summary>
    /// Updates a device tag in the repository.
    /// </summary>
    /// <param name="id">The id of the tag to update.</param>
    /// <param name="deviceTagDto">The updated device tag.</param>
    /// <param name="deviceTagRepository">The repository to update the device tag in.</param>
    /// <param name="deviceRepository">The repository containing the devices that are linked to the device tag.</param>
    /// <returns>Returns a bad-request result if the ids does not match, not-found result if the device tag does 
    /// not exist, and a no-content result on successful update.</returns>
    public static async Task<Results<NoContent, NotFound, BadRequest>
        > UpdateTagAsync(int id, DeviceTagDto deviceTagDto,
            IDeviceTagRepository deviceTagRepository,
            IDeviceRepository deviceRepository)
    {
        // Route id and body id must match; unlike AddAsync, an empty name is not rejected here.
        if (id != deviceTagDto.Id)
        {
            return TypedResults.BadRequest();
        }

        // Devices are looked up by id before building the entity, so the tag is linked to tracked
        // device rows rather than bare ids.
        var devices = await deviceRepository.FindRangeAsync(deviceTagDto.DeviceIds);
        // The whole device list is replaced by the ids sent; ids omitted from the body are
        // unlinked from the tag.
        DeviceTag deviceTag = new DeviceTag
        {
            Id = id,
            Name = deviceTagDto.Name,
            Devices = devices
        };

        var updated = await deviceTagRepository.UpdateAsync(deviceTag);

        return updated is not null ? TypedResults.NoContent() : TypedResults.NotFound();
    }

    /// <summary>
    /// Gets a device tag from the repository.
    /// </summary>
    /// <param name="id">The id of the tag to get.</param>
    /// <param name="deviceTagRepository">The repository to get the requested tag from.</param>
    /// <returns>Returns the device tag if it exists and a not-found result if it does not.</returns>
    public static async Task<Results<Ok<DeviceTagDto>, NotFound
        >> GetTagAsync(int id, IDeviceTagRepository deviceTagRepository)
    {
        var deviceTag = await deviceTagRepository.GetAsync(id);

        return deviceTag is not null ? TypedResults.Ok(DeviceTagDto.FromEntity(deviceTag)) : TypedResults.NotFound();
    }

    /// <summary>
    /// Adds a device tag to the repository.
    /// </summary>
    /// <param name="deviceTagDto">The device tag to add.</param>
    /// <param name="deviceTagRepository">The repository to add the device tag to.</param>
    /// <param name="deviceRepository">The repository containing all the devices that the device tag should be 
    /// linked to.</param>
    /// <returns>Returns a bad-request result if the device tag is empty or does not have a unique name, if a device 
    /// tag is successfully added it returns the added result with an url to the added device tag and a 
    /// serialized version of the added device tag.</returns>
    public static async Task<Results<Created<DeviceTagDto>, BadRequest<string>
        >> AddAsync(DeviceTagDto deviceTagDto, IDeviceTagRepository deviceTagRepository,
            IDeviceRepository deviceRepository)
    {
        // Null and empty names are both rejected; a name of only spaces passes this check.
        if (string.IsNullOrEmpty(deviceTagDto.Name))
        {
            return TypedResults.BadRequest("Name is required");
        }

        // The id sent in the body is never copied to the new entity, so the repository assigns the
        // id.
        var devices = await deviceRepository.FindRangeAsync(deviceTagDto.DeviceIds);

        DeviceTag deviceTag = new DeviceTag
        {
            Name = deviceTagDto.Name,
            Devices = devices
        };

        DeviceTag? savedDeviceTag;
        // A duplicate name comes back from the repository as null (or EntityAlreadyExistsException)
        // and becomes a 400 with a message instead of a server error.
        try
        {
            savedDeviceTag = await deviceTagRepository.AddAsync(deviceTag);
        }
        catch (EntityAlreadyExistsException)
        {
            return TypedResults.BadRequest( "Name need to be unique");
        }
        if (savedDeviceTag is null)
        {
            return TypedResults.BadRequest("Name need to be unique");
        }


        // The response is built from the saved entity, so Id is the assigned one and DeviceIds
        // lists the devices actually linked.
        DeviceTagDto resultDto = new DeviceTagDto
        {
            Id = savedDeviceTag.Id,
            Name = savedDeviceTag.Name,
            DeviceIds = savedDeviceTag.Devices.Select(d => d.DeviceId).ToList()
        };
        return TypedResults.Created($"api/device-tag/{resultDto.Id}", resultDto);
    }

    /// <summary>
    /// Always returns 200; a device with no tags, or an id that matches no device, yields an empty
    /// list, so the NotFound case in the signature is never produced here.
    /// </summary>
    public static async Task<Results<Ok<IEnumerable<DeviceTagDto>>, NotFound>> GetDeviceTag(int id, IDeviceTagRepository deviceTagRepository)
    {
        var devices = await deviceTagRepository.GetTagsByDeviceIdAsync(new DeviceId(id)) ?? [];
        return TypedResults.Ok(devices.Select(DeviceTagDto.FromEntity));
    }
}
