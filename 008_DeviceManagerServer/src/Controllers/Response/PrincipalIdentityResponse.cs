/*
 * Exposes a principal identity's id, user name, long name, domain and SID to clients. The
 * extension builds a new response and copies each field as it is, nulls included.
 */
namespace DeviceManagerServer.Controllers.Response
{
    public class PrincipalIdentityResponse
    {
        public int PrincipalIdentityId { get; set; }
        public string? Username { get; set; }
        public string? LongName { get; set; }
        public string? Domain { get; set; }
        public string? Sid { get; set; }
    }

    public static class PrincipalIdentityResponseExtensions
    {
        /// <summary>
        /// Throws if identity is null, since its members are read directly.
        /// </summary>
        public static PrincipalIdentityResponse ToPrincipalIdentityResponse(this Models.Entities.PrincipalIdentity identity)
        {
            return new PrincipalIdentityResponse
            {
                PrincipalIdentityId = identity.PrincipalIdentityId,
                Username = identity.Username,
                LongName = identity.LongName,
                Domain = identity.Domain,
                Sid = identity.Sid
            };
        }
    }
}
