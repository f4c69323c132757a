/*
 * Pairs an integer plugin type with a string payload that defaults to empty.
 */
namespace DeviceManagerServer.Repository.Dto;

public class RestorePointDataDto
{
    public int PluginType { get; set; }
    public string Data { get; set; } = string.Empty;
}
