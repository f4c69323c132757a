namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>PrincipalIdentity</c>
    /// </summary>
    public class PrincipalIdentity
    {
        /// <summary>
        /// Represents Column: <c>PrincipalIdentityId</c>
        /// </summary>
        public int PrincipalIdentityId { get; set; }

        /// <summary>
        /// Represents Column: <c>Username</c>
        /// </summary>
        public required string Username { get; set; } = null!;

        /// <summary>
        /// Represents Column: <c>LongName</c>
        /// </summary>
        public required string LongName { get; set; } = null!;

        /// <summary>
        /// Represents Column: <c>Domain</c>
        /// </summary>
        public required string Domain { get; set; } = null!;

        /// <summary>
        /// Represents Column: <c>Sid</c>
        /// </summary>
        public required string Sid { get; set; } = null!;
    }
}
