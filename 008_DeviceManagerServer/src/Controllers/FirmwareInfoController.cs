/*
 * Maps create, read, update and delete endpoints for firmware records under api/firmware-info,
 * plus a batch insert endpoint, using lambdas that receive IFirmwareInfoRepository through
 * dependency injection. Records are keyed by FirmwareInfoId, and unlike the warranty endpoints,
 * inserts and updates call separate AddAsync and UpdateAsync methods. Each lambda that can return
 * more than one status declares its Results union as its return type, so both branches convert to
 * one type.
 */
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Database;

using Microsoft.AspNetCore.Http.HttpResults;

namespace DeviceManagerServer.Controllers
{
    public static class FirmwareInfoController
    {
        public static WebApplication RegisterFirmwareInfoApi(this WebApplication app)
        {
            RouteGroupBuilder group = app.MapGroup("api/firmware-info")
                .WithTags("Firmware Info");

            group.MapGet("", async (IFirmwareInfoRepository firmwareInfoRepository) =>
            {
                IEnumerable<FirmwareInfo> items = await firmwareInfoRepository.GetAsync();

                return TypedResults.Ok(items);
            });

            // The explicit return type is needed because Ok and NotFound are different types and
            // the conditional expression would not compile without a common target.
            group.MapGet("/{id:int}", async Task<Results<Ok<FirmwareInfo>, NotFound>> (int id, IFirmwareInfoRepository firmwareInfoRepository) =>
            {
                FirmwareInfo? item = await firmwareInfoRepository.FindAsync(id);

                return item is not null ? TypedResults.Ok(item) : TypedResults.NotFound();
            });

            group.MapPost("", async Task<Results<Created<FirmwareInfo>, BadRequest>> (FirmwareInfo value, IFirmwareInfoRepository firmwareInfoRepository) =>
            {
                // A null from AddAsync means the insert did not happen and is answered with 400.
                FirmwareInfo? item = await firmwareInfoRepository.AddAsync(value);

                if (item is null)
                {
                    return TypedResults.BadRequest();
                }

                // The Location id comes from the item the repository returned, not from the
                // request body.
                return TypedResults.Created($"api/firmware-info/{item.FirmwareInfoId}", item);
            });

            // The relative pattern resolves to api/firmware-info/batch; a successful batch returns
            // 200 with the stored items rather than 201.
            group.MapPost("batch", async Task<Results<Ok<IEnumerable<FirmwareInfo>>, BadRequest>> (ICollection<FirmwareInfo> values, IFirmwareInfoRepository firmwareInfoRepository) =>
            {
                // The cast makes the call bind to the AddAsync overload that takes a sequence
                // instead of the single-item one.
                IEnumerable<FirmwareInfo> items = await firmwareInfoRepository.AddAsync((IEnumerable<FirmwareInfo>)values);

                return TypedResults.Ok(items);
            });

            group.MapPut("/{id:int}", async Task<Results<NotFound, NoContent, BadRequest>> (int id, FirmwareInfo value, IFirmwareInfoRepository firmwareInfoRepository) =>
            {
                // A route id that differs from the body FirmwareInfoId is rejected with 400 before
                // the repository is called.
                if (id != value.FirmwareInfoId)
                {
                    return TypedResults.BadRequest();
                }

                bool success = await firmwareInfoRepository.UpdateAsync(id, value);

                return success ? TypedResults.NoContent() : TypedResults.NotFound();
            });

            group.MapDelete("/{id:int}", async Task<Results<NoContent, NotFound>> (int id, IFirmwareInfoRepository firmwareInfoRepository) =>
            {
                bool success = await firmwareInfoRepository.DeleteAsync(id);

                return success ? TypedResults.NoContent() : TypedResults.NotFound();
            });

            return app;
        }
    }
}
