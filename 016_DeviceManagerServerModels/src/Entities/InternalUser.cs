namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>InternalUser</c>
    /// </summary>
    public class InternalUser
    {
        /// <summary>
        /// Represents Column: <c>Id</c>
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Represents Column: <c>DeviceId</c>
        /// </summary>
        public int? DeviceId { get; set; }

        /// <summary>
        /// Represents Column: <c>Username</c>
        /// </summary>
        public string? Username { get; set; }

        /// <summary>
        /// Represents Column: <c>Password</c>
        /// </summary>
        public string? Password { get; set; }
    }
}
