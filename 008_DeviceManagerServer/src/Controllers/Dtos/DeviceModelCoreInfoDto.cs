/*
 * Identifies a device model by id and name, with an optional API-provided id.
 */
namespace DeviceManagerServer.Controllers.Dtos;

public class DeviceModelCoreInfoDto
{
    public int Id { get; set; }

    public string Name { get; set; } = "";

    public int? ApiProvidedId { get; set; }
}
