namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>DeviceModel</c>
    /// </summary>
    public class DeviceModel
    {
        /// <summary>
        /// Represents Column: <c>Id</c>
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Represents Column: <c>ApiProvidedId</c>
        /// </summary>
        public int? ApiProvidedId { get; set; }

        /// <summary>
        /// Represents Column: <c>IsSupportInfoSynced</c>
        /// </summary>
        public bool IsSupportInfoSynced { get; set; }

        /// <summary>
        /// Represents Column: <c>EndOfLife</c>
        /// </summary>
        public DateTime? EndOfLife { get; set; }

        /// <summary>
        /// Represents Column: <c>EndOfSupport</c>
        /// </summary>
        public DateTime? EndOfSupport { get; set; }

        /// <summary>
        /// Represents Column: <c>EndOfSoftwareSupport</c>
        /// </summary>
        public DateTime? EndOfSoftwareSupport { get; set; }

        /// <summary>
        /// Represents Column: <c>Name</c>
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// Self-referencing list of models that stand in for this one. It has no virtual keyword,
        /// so lazy loading, if used, will not fill it; it must be loaded explicitly. An empty list
        /// can also mean it was never loaded.
        /// </summary>
        public ICollection<DeviceModel> Replacements { get; set; } = new List<DeviceModel>();
    }
}
