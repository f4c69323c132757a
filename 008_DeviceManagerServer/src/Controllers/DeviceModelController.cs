/*
 * Exposes api/device-model for reading every device model and for updating a list of them in one
 * request, using Convert to map between entities and DeviceModelDto. PUT converts the posted DTOs
 * to entities, passes the whole list to UpdateAsync in one call, and returns the repository's
 * result converted back to DTOs.
 */
using DeviceManagerServer.Controllers.Dtos;
using DeviceManagerServer.Repository.Database;

namespace DeviceManagerServer.Controllers;
public static class DeviceModelController
{
    public static WebApplication RegisterDeviceModelApi(this WebApplication app)
    {
        RouteGroupBuilder group = app.MapGroup("api/device-model")
            .WithTags("Device Model");

        group.MapGet("", async (IDeviceModelRepository repository) =>
        {
            var deviceModel = await repository.GetAsync();
            return TypedResults.Ok(deviceModel.Select(d => Convert.ToDeviceModelDto(d)).ToList());
        });
        group.MapPut("", async (List<DeviceModelDto> providedDeviceModelDtos, IDeviceModelRepository repository) =>
        {
            var providedDeviceModels = providedDeviceModelDtos.Select(x => Convert.ToDeviceModel(x)).ToList();
            var updatedDeviceModels = await repository.UpdateAsync(providedDeviceModels);
            return TypedResults.Ok(updatedDeviceModels.Select(d => Convert.ToDeviceModelDto(d)).ToList());
        });
        return app;
    }
}
