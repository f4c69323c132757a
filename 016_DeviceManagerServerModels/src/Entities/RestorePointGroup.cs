namespace DeviceManagerServer.Models.Entities;

/// <summary>
/// Represents Table: <c>RestorePointGroup</c>
/// </summary>
public class RestorePointGroup
{
    /// <summary>
    /// Represents Column: <c>Id</c>
    /// </summary>
    public required int Id { get; set; }

    /// <summary>
    /// Represents Column: <c>GlobalId</c>
    /// </summary>
    public string GlobalId { get; set; } = string.Empty;

    /// <summary>
    /// Represents Column: <c>Timestamp</c>
    /// </summary>
    public DateTime Timestamp { get; set; }

    /// <summary>
    /// Represents Column: <c>Type</c>
    /// </summary>
    public int Type { get; set; }

    /// <summary>
    /// Represents Column: <c>Description</c>
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Device snapshots in this group. GlobalId and Description default to empty strings, never
    /// null.
    /// </summary>
    public virtual ICollection<RestorePointDevice> RestorePointDevices { get; set; } = new List<RestorePointDevice>();
}
