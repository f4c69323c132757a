/*
 * Positional record with value equality, holding four strings that describe one Acap.
 */
namespace DeviceManagerServer.Domain.Acap;

public record Acap(string Name, string NiceName, string Version, string ConfigLink);
