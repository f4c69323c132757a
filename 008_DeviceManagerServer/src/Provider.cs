using System.Reflection;
namespace DeviceManagerServer;
/// <summary>
/// Provider for the Entity Framework DbContext.
/// Contains the name of the provider and the assembly that contains it.
/// </summary>
/// <param name="Name">The name of the Provider</param>
/// <param name="Assembly">The assembly containing the Provider</param>
public record Provider(string Name, string Assembly)
{
    /// <summary>
    /// The assembly name comes from a marker type, so renaming the provider assembly keeps this
    /// value correct without editing a string.
    /// </summary>
    public static readonly Provider Sqlite = new(nameof(Sqlite), typeof(Sqlite.Marker).Assembly.GetName().Name!);
    public static readonly Provider Postgres = new(nameof(Postgres), typeof(Postgres.Marker).Assembly.GetName().Name!);
}
