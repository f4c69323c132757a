/*
 * Maps restore point endpoints under api/restore-point for reading groups and devices, adding a
 * group and cleaning up old restore points. Reads use POST so that lists of ids can travel in the
 * request body. Three handlers turn a DatabaseSaveChangesException from the repository into 400,
 * while any other exception leaves the handler uncaught. The cleanup handler has no such catch.
 */
using Microsoft.AspNetCore.Http.HttpResults;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Dto;
using DeviceManagerServer.Repository.Exceptions;

namespace DeviceManagerServer.Controllers;

public static class RestorePointController
{
    public static WebApplication RegisterRestorePointApi(this WebApplication app)
    {

        RouteGroupBuilder group = app
            .MapGroup("api/restore-point")
            .WithTags("Restore point");

        // Get all restore point groups related to the given Device objects
        group.MapPost("/group/get-for-devices", async Task<Results<Ok<List<RestorePointGroupDto>>, BadRequest>> 
            (List<int> deviceIds, IRestorePointRepository repository) => {

            // Groups are always fetched together with their restore points; clients cannot ask for
            // groups alone through this route.
            bool withRestorePoints = true;
           
            // Only DatabaseSaveChangesException becomes 400; other exceptions propagate out of the
            // handler.
            try
            {
                List<RestorePointGroupDto> restorePointGroupDto = await repository.GetGroupsAsync(deviceIds, withRestorePoints);
                return TypedResults.Ok(restorePointGroupDto);
            }
            catch (DatabaseSaveChangesException)
            {
                return TypedResults.BadRequest();
            }
        });

        // Get the restore point devices matching the given ids
        group.MapPost("/device/get", async Task<Results<Ok<List<RestorePointDeviceDto>>, BadRequest>> 
            (List<int> restorePointDeviceIds, IRestorePointRepository repository) => {

            try
            {
                // The ids here are restore point device ids, not the device ids used by the group
                // route above.
                List<RestorePointDeviceDto> restorePointDeviceDto = await repository.GetRestorePointDevicesAsync(restorePointDeviceIds);
                return TypedResults.Ok(restorePointDeviceDto);
            }
            catch (DatabaseSaveChangesException)
            {
                return TypedResults.BadRequest();
            }
        });

        // Add a new restore point group to the database
        group.MapPost("/group/add", async Task<Results<Created<RestorePointGroupDto>, BadRequest>>
            (RestorePointGroupDto restorePointGroupDto, IRestorePointRepository repository) => {

            try
            {
                var value = await repository.AddGroupAsync(restorePointGroupDto);
                // The Location points at the group base path rather than at the created group,
                // since no id is put into it.
                return TypedResults.Created("api/restore-point", value);
            }
            catch (DatabaseSaveChangesException)
            {
                return TypedResults.BadRequest();
            }
        });

        // Clean up the restore points of the given devices
        group.MapPost("/cleanup", async Task<Results<Ok, BadRequest>> 
            (RestorePointCleanUpDto restorePointCleanUpDto, IRestorePointRepository repository) => {

            // No try block here, so this handler answers 200 once the repository call completes
            // and never produces its declared BadRequest.
            await repository.CleanUpAsync(restorePointCleanUpDto.DeviceIds, restorePointCleanUpDto.MaxNumberOfAutomaticRestorePoints);
            return TypedResults.Ok();
        });

        return app;
    }
}
