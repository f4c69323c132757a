namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>DeviceTag</c>
    /// </summary>
    public class DeviceTag
    {
        /// <summary>
        /// Represents Column: <c>Id</c>
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Represents Column: <c>Name</c>
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Many-to-many link to devices; not virtual, so it fills only when loaded explicitly.
        /// </summary>
        public ICollection<Device> Devices { get; set; } = new List<Device>();
    }
}
