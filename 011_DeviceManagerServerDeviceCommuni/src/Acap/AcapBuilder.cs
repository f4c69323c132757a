/*
 * Collects the name, nice name, version and configuration link of one ACAP through chained setters
 * that each return the same builder, then Build checks the three required values and creates the
 * domain Acap.
 */
using DeviceManagerServer.Domain.Acap;

namespace DeviceManagerServer.DeviceCommunication.Service.Acap;

public class AcapBuilder
{
    public string? Name { get; private set; }
    public string? NiceName { get; private set; }
    public string? Version { get; private set; }

    /// <summary>
    /// Optional: it starts empty and is passed on as is when never set, unlike the three nullable
    /// required values.
    /// </summary>
    public string ConfigLink { get; private set; } = string.Empty;

    public AcapBuilder WithName(string name)
    {
        this.Name = name;
        return this;
    }

    public AcapBuilder WithNiceName(string niceName)
    {
        this.NiceName = niceName;
        return this;
    }

    public AcapBuilder WithVersion(string version)
    {
        this.Version = version;
        return this;
    }

    public AcapBuilder WithConfigLink(string configLink)
    {
        this.ConfigLink = configLink;
        return this;
    }

    public Domain.Acap.Acap Build()
    {
        // The message names each unset value on its own line; e.g. with only Name set it ends with
        // NiceName and Version.
        if (Name == null || NiceName == null || Version == null)
            throw new ArgumentException("All properties must be set before building an Acap. The following properties were not set:\n" +
            (Name == null ? "Name\n" : "") + (NiceName == null ? "NiceName\n" : "") + (Version == null ? "Version\n" : ""));

        return new Domain.Acap.Acap(Name, NiceName, Version, ConfigLink);
    }
}
