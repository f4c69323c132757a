namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>AuthorizationRule</c>
    /// </summary>
    public class AuthorizationRule
    {
        /// <summary>
        /// Represents Column: <c>Id</c>
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Represents Column: <c>Sid</c>
        /// </summary>
        public string? Sid { get; set; }

        /// <summary>
        /// Represents Column: <c>Name</c>
        /// </summary>
        public required string Name { get; set; } = null!;

        /// <summary>
        /// Represents Column: <c>Domain</c>
        /// </summary>
        public string? Domain { get; set; }

        /// <summary>
        /// Represents Column: <c>FullName</c>
        /// </summary>
        public string? FullName { get; set; }

        /// <summary>
        /// Represents Column: <c>IsUser</c>
        /// </summary>
        public bool IsUser { get; set; }

        /// <summary>
        /// Represents Column: <c>IsProtected</c>
        /// </summary>
        public required bool IsProtected { get; set; }
    }
}
