/*
 * Wraps a parameter group name; ToString returns the bare name.
 */
namespace DeviceManagerServer.Domain.Device;

public record DeviceParameterGroupLabel(string Group)
{
    public override string ToString() => this.Group;
}
